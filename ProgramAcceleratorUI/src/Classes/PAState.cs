namespace ProgramAcceleratorUI.Classes
{
    /// <summary>
    /// Processing state of an item or of the whole run.
    /// </summary>
    public enum PAState : int
    {
        /// <summary>
        /// Zero is the default, so an unset state reads as Waiting.
        /// </summary>
        Waiting = 0,
        Scanning = 1,
        Done = 2,
        Stop = 3,
    }
}
