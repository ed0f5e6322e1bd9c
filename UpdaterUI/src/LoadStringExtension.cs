/*
 * XAML markup extension that resolves a resource string id through Global.LoadString, so %PRODUCT%
 * is filled in and upper-casing can be requested.
 */
using System;
using System.Windows.Markup;
using BELVIVEL.Common;

namespace UpdaterUI
{
    [MarkupExtensionReturnType(typeof(String))]
    public class LoadStringExtension : MarkupExtension
    {
        private string m_strStringID;
        private LoadStringTransform m_eTransform;

        public LoadStringExtension(string strStringID)
        {
            this.m_strStringID = strStringID;
            this.m_eTransform = LoadStringTransform.None;
        }

        public LoadStringExtension(string strStringID, LoadStringTransform eTransform)
        {
            this.m_strStringID = strStringID;
            this.m_eTransform = eTransform;
        }

        /// <summary>
        /// The string is fetched when the XAML is loaded, so later changes to Global.AppCulture do
        /// not update text already shown.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Global.LoadString(this.m_strStringID, this.m_eTransform);
        }
    }
}
