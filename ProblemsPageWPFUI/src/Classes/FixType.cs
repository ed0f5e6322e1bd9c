namespace ProblemsPageWPFUI.Classes
{
    /// <summary>
    /// Enumeration of the return values of the different fix categories that are applied to problems
    /// </summary>
    public enum FixType
    {
        /// <summary>
        /// No fix was set to be run for this category
        /// </summary>
        No,

        /// <summary>
        /// Either the user selected to fix all, or the tool's handler told the category to fix all
        /// </summary>
        All,

        /// <summary>
        /// Individual problems were selected from this problem/tool to fix
        /// </summary>
        Selected
    }
}
