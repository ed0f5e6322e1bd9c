/*
 * Maps a file path to one of six numbered categories by looking up its extension in one shared
 * table. The private constructor fills the table once for the singleton, and GetFileType returns
 * the category as an int.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SOLLATRA.Utilities
{
    /// <summary>
    /// Sorts a file into one of the six categories of the large and duplicate file views by its
    /// extension.
    /// </summary>
    public class FileExtensionUtility
    {
        /// <summary>
        /// Music starts at 1, so the six values run 1 to 6 and Other, 6, is the fallback.
        /// </summary>
        public enum FileType { Music = 1, Video, Image, Application, Document, Other }

        private static readonly FileExtensionUtility _utility = new FileExtensionUtility();

        /// <summary>
        /// Keys ignore case, so ".JPG" and ".jpg" both find Image.
        /// </summary>
        private readonly Dictionary<string, FileType> _types = new Dictionary<string, FileType>(StringComparer.OrdinalIgnoreCase);

        public static FileExtensionUtility Utility
        {
            get { return _utility; }
        }

        private FileExtensionUtility()
        {
            Add(FileType.Music, ".mp3", ".wav", ".wma", ".aac", ".m4a", ".flac", ".ogg", ".mid", ".midi", ".ape", ".aif", ".aiff");
            Add(FileType.Video, ".avi", ".mp4", ".mkv", ".wmv", ".mov", ".mpg", ".mpeg", ".flv", ".m4v", ".3gp", ".rm", ".rmvb", ".vob", ".ts");
            Add(FileType.Image, ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".ico", ".psd", ".raw", ".svg", ".webp");
            Add(FileType.Application, ".exe", ".dll", ".msi", ".sys", ".com", ".bat", ".cmd", ".ocx", ".cab", ".msp");
            Add(FileType.Document, ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".txt", ".rtf", ".odt", ".ods", ".odp", ".htm", ".html", ".xml", ".csv");
        }

        /// <summary>
        /// Uses the indexer, so an extension registered twice keeps the category of the later call.
        /// </summary>
        private void Add(FileType type, params string[] extensions)
        {
            foreach (string ext in extensions)
                _types[ext] = type;
        }

        /// <summary>
        /// Returns the FileType value, 1 to 6, of the file's extension; 6 (Other) when unknown.
        /// </summary>
        public int GetFileType(string path)
        {
            FileType type;
            // GetExtension keeps the dot, so "C:\x\Song.MP3" gives ".MP3", which finds Music and
            // returns 1. A null extension is replaced so that TryGetValue does not throw, and it
            // then falls through to Other.
            if (_types.TryGetValue(Path.GetExtension(path) ?? string.Empty, out type))
                return (int)type;
            return (int)FileType.Other;
        }
    }
}
