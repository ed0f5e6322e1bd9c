namespace ProblemsPageWPFUI.Types
{
    /// <summary>
    /// DataType that indicates that the remediation content has scanned all of its problems
    /// </summary>
    public enum ProblemsType
    {
        /// <summary>
        /// Initial state of object before scan is completed, should not be stored in data
        /// </summary>
        NoProblems,

        /// <summary>
        /// There were problems found durning the scan
        /// </summary>
        HasProblems
    }
}
