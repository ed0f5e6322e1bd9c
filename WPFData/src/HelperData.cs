namespace WPFData
{
    /// <summary>
    /// Flags shared by the main window's pages.
    /// </summary>
    public class HelperData
    {
        public static HelperData Instance { get; } = new HelperData();

        // Navigation commands can execute unless a page turns this off.
        public bool EnableNavigation { get; set; } = true;

        public bool AnySecurityToolsInstalled { get; set; } = false;
    }
}
