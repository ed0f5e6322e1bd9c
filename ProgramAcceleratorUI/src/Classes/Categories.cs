namespace ProgramAcceleratorUI.Classes
{
    /// <summary>
    /// Categories shown in the user interface.
    /// </summary>
    public enum Categories : int
    {
        /// <summary>
        /// Values are fixed integers, so reordering members changes any stored or bound numeric
        /// category.
        /// </summary>
        Application = 0,
        Data = 1,
        Windows = 2,
    }
}
