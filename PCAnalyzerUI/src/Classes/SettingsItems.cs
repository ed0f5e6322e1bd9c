using System;
using System.Collections;

namespace PCAnalyzerUI.Classes
{
    public class OnSettingEnabledEventArgs : EventArgs
    {
        public OnSettingEnabledEventArgs(bool i_bEnabled)
        {
            Enabled = i_bEnabled;
        }

        public bool Enabled { get; private set; }
    }

    /// <summary>
    /// A group row of the advanced settings dialog; its items are PerformanceTriggerSettingsItem.
    /// </summary>
    public class PerformanceTriggerGroupItem
    {
        public PerformanceTriggerGroupItem(string i_strHeader, object[] i_oaItems)
        {
            Header = i_strHeader;
            DataSource = i_oaItems;
        }

        public string Header { get; private set; }
        public IEnumerable DataSource { get; private set; }
    }

    /// <summary>
    /// A settings page row; SettingsPage is the page shown when the row is selected.
    /// </summary>
    public class PerformanceTriggerSettingsItem
    {
        public PerformanceTriggerSettingsItem(string i_strHeader, object i_oSettingsPage)
        {
            Header = i_strHeader;
            SettingsPage = i_oSettingsPage;
        }

        public string Header { get; private set; }
        public object SettingsPage { get; private set; }
    }

    public class PerformanceAlertCategoryItem
    {
        public ICollection AlertItems { get; set; }
    }
}
