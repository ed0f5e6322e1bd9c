namespace UpdaterUI
{
    /// <summary>
    /// Where an Update stands; the engine moves it on through Update.ModifyUpdateState.
    /// Complete, Failed and Cancelled are final.
    /// </summary>
    public enum UpdateState
    {
        Pending,
        Updating,
        Complete,
        Failed,
        Cancelled,
    }
}
