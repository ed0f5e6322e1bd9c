/*
 * Turns a ProblemGroupType into upper-case localized text by looking up the resource key "IDS_"
 * plus the enum name. Casing uses the resource culture, or else the thread's UI culture.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Globalization;

namespace ProblemsPageWPFUI.Classes
{
    public static class ProblemGroupTypeExtensions
    {
        public static string DisplayString(this ProblemGroupType e)
        {
            try
            {
                string extenedName = "IDS_" + e.ToString();
                // If the key is missing, GetString returns null, so ToUpper throws and the catch
                // traces the error and returns the plain enum name.
                extenedName = Properties.Resources.ResourceManager.GetString(extenedName, Properties.Resources.Culture);
                CultureInfo cul = Properties.Resources.Culture ?? Thread.CurrentThread.CurrentUICulture;
                extenedName = cul.TextInfo.ToUpper(extenedName);
                return extenedName;

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return e.ToString();
            }

        }
    }
}
