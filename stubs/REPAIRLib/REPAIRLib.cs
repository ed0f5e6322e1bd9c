// Stand-in for REPAIRLib, the interop of the native registry repair COM engine (MXRegRepair) used
// by RegistryFixerUI ProgressPage. Only the members RegistryFixerUI calls. It finds no problems: Start reports the scan
// complete from a worker thread, counts are 0 and the summary is empty. Enum values are
// placeholders (distinct bits where combined); the engine's typelib holds the real ones, and an
// interop assembly made from it with tlbimp replaces this file.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace REPAIRLib
{
    /// <summary>The engine's event sink, implemented by the caller.</summary>
    public interface IMXPSink
    {
        void ChangeItemData(uint hItem, uint dwMask, uint dwCheckboxState, uint dwBitFlags, uint dwIconIndex, uint dwPriority, string bsStr1, string bsStr2, string bsStr3);
        void MessageNotify(uint uMessage, Array lpData);
        void NewItem(uint hNewItem, uint hItemParent, uint dwCheckboxState, uint dwBitFlags, uint dwIconIndex, uint dwPriority, string bsStr1, string bsStr2, string bsStr3);
        void ProgressComplete(uint dwData);
        void ProgressReset(int iMaxProgress, uint dwFlags, string bsPrimaryTitle);
        void ProgressUpdate(int lProgress, string bsSubTitle, uint dwData);
        void QueryUser(uint dwType, uint dwFlags, string bsTitle, string bsText, out uint pdwResult);
    }

    public enum RepairHandle : uint { EF_PROCESS_ALL = 0xFFFFFFFF }
    public enum HOISTCONTROLBITS1 : uint { HC1_WININPLACEUPGRADE = 0x1 }
    public enum FILELOC : uint { FILE_HTML = 0x1 }
    [Flags]
    public enum GENREPORT : uint { GR_FILE = 0x1, GR_SHOWFILE = 0x2, GR_PAUSE = 0x4, GR_SSCART = 0x8, GR_WSCART = 0x10, GR_PARKWINDOW = 0x20 }
    public enum ACTIVATE { ACTIVATE_ALL = 0 }
    /// <summary>Item icons: red and yellow mark danger (expert) items.</summary>
    public enum ICON : uint { ICON_WHITELIST = 1, ICON_RED = 2, ICON_YELLOW = 3 }

    public class MXRegRepair : IConnectionPointContainer
    {
        private readonly SinkPoint _point = new SinkPoint();

        public void Init(uint dwFlags) { }
        public void SetPreference(uint dwSections, uint dwHoistBits) { }
        public void SaveSettings() { }
        public void Start()
        {
            IMXPSink[] sinks = _point.Sinks.ToArray();
            new Thread(() => { foreach (IMXPSink sink in sinks) if (sink != null) sink.ProgressComplete(0); }) { IsBackground = true }.Start();
        }
        public void Cancel() { }
        public void Reset() { }
        public void GetProblemCount(uint section, out uint safeCount, out uint expertCount) { safeCount = 0; expertCount = 0; }
        public void GetHandleInfo(uint hItem, out string keyPath, out string itemName, out string filePath, out string comment) { keyPath = itemName = filePath = comment = ""; }
        public void GetComboInfo(uint hItem, out uint count) { count = 0; }
        public void GetComboItem(uint hItem, uint index, out string text, out uint hComboItem) { text = ""; hComboItem = 0; }
        public void Apply(uint hItem) { }
        public void GetSummary(out string summary) { summary = ""; }
        public void WriteSummary(uint fileLoc, uint flags, string title, int activate, int reserved, string status, string summary, int reserved2) { }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { ppCP = _point; }

        private class SinkPoint : IConnectionPoint
        {
            public readonly List<IMXPSink> Sinks = new List<IMXPSink>();
            public void Advise(object pUnkSink, out int pdwCookie) { Sinks.Add((IMXPSink)pUnkSink); pdwCookie = Sinks.Count; }
            public void Unadvise(int dwCookie) { if (dwCookie > 0 && dwCookie <= Sinks.Count) Sinks[dwCookie - 1] = null; }
            public void GetConnectionInterface(out Guid pIID) { pIID = typeof(IMXPSink).GUID; }
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
            public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
        }
    }
}
