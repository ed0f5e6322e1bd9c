namespace PCAnalyzerUI.Interfaces
{
    /// <summary>
    /// A page of the advanced settings dialog: it stores its values and tells whether its alert is on.
    /// </summary>
    public interface ISettingsPage
    {
        void StoreSettings();
        bool IsEnabled();
    }
}
