/*
 * Lists the two groups a problem can fall under: security and maintenance.
 */
namespace ProblemsPageWPFUI.Classes
{
    public enum ProblemGroupType
    {
        SECURITY,
        MAINTENANCE,
    }
}
