using System.Numerics;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Data
{
    public interface IFileObject
    {
        string Name { get; }
        string FullPath { get; }
        string Extension { get; }
        long Size { get; }
        BigInteger Hash { get; }
        bool IsGroupHeader { get; }
        bool? IsSelected { get; set; }
        void SetSelected(bool? value);
    }

    public interface IScanTarget
    {
        string Name { get; }
        string FullPath { get; }
        int TargetType { get; }
        bool IsGroup { get; }
        bool? IsSelected { get; set; }
        UserTaskState State { get; set; }
        long ScanSize { get; set; }
        int ScanCount { get; set; }
    }

    public interface IHistoryItem
    {
        string HistoryInfo { get; }
        bool IsGroupHeader { get; }
        bool IsExpanded { get; }
    }

    /// <summary>
    /// Stored as an int in the scan-target table. DRIVE and Favourite name the system drive's
    /// row, which is stored as FixedDisk; CustomFolder is the customized folder.
    /// </summary>
    public enum ScanTargetType
    {
        FixedDisk,
        CommonFolder,
        Customized,
        Group,
        CustomFolder = Customized,
        DRIVE = FixedDisk,
        Favourite = FixedDisk
    }
}
