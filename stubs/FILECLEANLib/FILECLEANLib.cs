// Stands in for the interop assembly of the maker's junk-file cleaner COM engine (FILECLEANLib,
// CLSID C38CBBA0-21B3-11D2-A993-006008C1C093), which is not in the tree. Only the members that
// SOLLATRA's JunkFileViewModel calls or implements, written from those callers. It lets the
// part compile; the engine itself is created by CLSID and answers through IMXPSink, so on Windows
// the engine's own interop (with its real IIDs) replaces this file.
using System;

namespace FILECLEANLib
{
    public interface FClean
    {
        void InitDrano();
        void SetQuickCleanOption(uint dwOption);
        void QuickClean(uint dwCategories);
        void StopDrano();
        void GetQuickCleanResult(uint dwCategory, out uint pdwFoundCount, out ulong pqwFoundSize, out uint pdwCleanedCount, out ulong pqwCleanedSize);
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
