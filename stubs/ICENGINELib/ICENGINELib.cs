// Stands in for the interop assembly of the maker's browser-cleaner COM engine (ICENGINELib,
// CLSID 7B743654-EB0D-447F-9C11-4F2E38AF78EE), which is not in the tree. Only the members that
// SOLLATRA's WebFilesViewModel calls or implements, written from those callers. It lets the
// part compile; the engine itself is created by CLSID and answers through IMXPSink, so on Windows
// the engine's own interop (with its real IIDs) replaces this file.
using System;

namespace ICENGINELib
{
    public interface CookieCleaner
    {
        int IsBrowserInstalled(uint dwBrowser);
        int IsBrowserRunning(uint dwBrowser);
        void SetScanOption(uint dwBrowser, uint dwValue);
        void SetCleanOption(uint dwBrowser, uint dwOption, uint dwValue);
    }

    public interface IMXRepair
    {
        void Init(uint dwFlags);
        void Start();
        void Apply(uint dwFlags);
        void Cancel();
    }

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
}
