// Stand-in for the interop types of the native Program Accelerator COM engine (PAManagerEngine
// typelib, coclass CLSID D09423A8-0D95-42A0-A910-BC48441DD3E3), used by ProgramAcceleratorUI ManagedPAEngine.
// Compile only: the engine is created by CLSID, so no managed code here runs. The real IIDs are
// not in the repository; an interop assembly made with tlbimp from the engine's typelib replaces
// this file before the engine can be used. Only the members ProgramAcceleratorUI calls are declared.
using System.Runtime.InteropServices;

namespace PAManagerEngine
{
    public enum CategoryType
    {
        NULL_CategoryType,
        Application_CategoryType,
        Data_CategoryType,
        Windows_CategoryType
    }

    public interface ICAcceleratableItem
    {
        void GetItemName(out string name);
        void GetItemPath(out string path);
        void GetItemCategory(out CategoryType category);
        void GetItemHandle(out uint handle);
        void GetIconEXEPath(out string path);
        void GetPercentAccelerated(out float percent);
    }

    /// <summary>The engine's event sink; its GUID is the connection point id.</summary>
    public interface IAQPgmAccDataExchange
    {
        void InitComplete(int bRanToCompletion);
        void NewPAAcceleratableItem([In, MarshalAs(UnmanagedType.Interface)] ICAcceleratableItem cAcceleratableItem);
        void PAEngineProgressComplete(int bRanToCompletion);
        void UpdatePAItemAnalyzeComplete(ICAcceleratableItem cAcceleratableItem);
        void UpdatePAItemAnalyzeProgress(uint dwItemHandle, long i64PercentComplete);
        void UpdatePAItemDefragComplete(ICAcceleratableItem cAcceleratableItem);
        void UpdatePAItemDefragProgress(uint dwItemHandle, long i64PercentComplete);
    }

    public interface IAQPgmAcceleratorMgr
    {
        void InitializeAccelerationInformation(uint flags, int reserved);
        void GatherAccelerationInformation();
        void AccelerateSpecifiedPathFromHandle(uint handle);
        void PausePAEngine();
        void ResumePAEngine();
        void StopPAEngine();
    }

    /// <summary>The coclass interface.</summary>
    public interface ProgramAccelerator : IAQPgmAcceleratorMgr
    {
    }
}
