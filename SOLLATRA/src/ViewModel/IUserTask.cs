namespace SOLLATRA.ViewModel
{
    public enum UserTaskState { Waiting, Running, Finish, Canceled }

    public enum ScanMode { Individule, AllinOne }

    public enum WebFilesProgressStatus { NotStarted, Scan_Waiting, Scan_Scanning, Scan_Done, Fix_Waiting, Fix_Fixing, Fix_Done }

    public delegate void TaskEventHandler(object sender, TaskEventArgs e);

    /// <summary>
    /// One of the four checks the overview runs in turn (large, duplicate, junk and web files).
    /// </summary>
    public interface IUserTask
    {
        string TaskName { get; }
        string ScanResultSummary { get; set; }
        UserTaskState State { get; set; }
        ScanMode TaskScanMode { get; set; }
        double ProgressPercent { get; }
        void SetDefaultScanSetting();
        void Scan();
        void StopScan();
        event TaskEventHandler TaskEvent;
    }
}
