namespace RegistryFixerUI.Classes
{
    /// <summary>
    /// Help context ids of the progress page. The help map is not in the repository, so all three
    /// use 500, the id the main page uses for this tool.
    /// </summary>
    public enum HELP
    {
        SCAN_IN_PROGRESS = 500,
        NORMAL_SCAN_RESULT_PAGE = 500,
        EXPERT_SCAN_RESULT_PAGE = 500
    }
}
