namespace UpdaterUI
{
    /// <summary>
    /// What an Update installs; the Update constructor maps its type string to one of these.
    /// </summary>
    public enum UpdateType
    {
        Product,
        Antivirus,
        PerformanceDefinitions,
    }
}
