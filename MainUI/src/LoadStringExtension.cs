/*
 * A XAML markup extension whose value is the string that Global.LoadString returns for the ID and
 * transform given to the constructor. The lookup runs at each ProvideValue call.
 */
using System;
using System.Windows.Markup;
using System.Windows;
using BELVIVEL.Common;

namespace MainUI
{
    [MarkupExtensionReturnType(typeof(String))]
    public class LoadStringExtension : MarkupExtension
    {
        private string m_strStringID;
        private LoadStringTransform m_eTransform;

        public LoadStringExtension(string strStringID)
        {
            m_strStringID = strStringID;
            // When only an ID is given, no transform is applied to the loaded string.
            m_eTransform = LoadStringTransform.None;
        }

        public LoadStringExtension(string strStringID, LoadStringTransform eTransform)
        {
            m_strStringID = strStringID;
            m_eTransform = eTransform;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Global.LoadString(m_strStringID, m_eTransform);
        }
    }
}
