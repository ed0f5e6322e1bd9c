/*
 * Static file helpers for the tool: deleting to the Recycle Bin or permanently, formatting a byte
 * count as a size text, testing attribute flags, and opening a file in Explorer or in its
 * associated program.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace SOLLATRA.Utilities
{
    public static class SOLLATRAUtilities
    {
        /// <summary>
        /// The tool runs hosted in the main program (MainUI), never as its own application.
        /// </summary>
        public static bool IsStandaloneVertion
        {
            get { return false; }
        }

        public static void DeleteFile(string file, bool toRecycleBin)
        {
            // OnlyErrorDialogs shows no progress dialog, only dialogs for errors.
            FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs,
                toRecycleBin ? RecycleOption.SendToRecycleBin : RecycleOption.DeletePermanently);
        }

        public static string FormatBytes(this ulong bytes)
        {
            return Diagnose.DiagnoseUtility.GetSizeDescription((long)bytes, 2);
        }

        public static bool IsReparsePoint(FileAttributes attributes)
        {
            return (attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }

        public static bool IsSystemFile(FileAttributes attributes)
        {
            return (attributes & FileAttributes.System) == FileAttributes.System;
        }

        public static void OpenFileByExplorer(string file)
        {
            // "/select," opens the containing folder with the file highlighted, and the quotes
            // keep a path with spaces as one argument.
            Process.Start("explorer.exe", "/select,\"" + file + "\"");
        }

        public static void OpenFileByDefault(string file)
        {
            Process.Start(file);
        }
    }
}
