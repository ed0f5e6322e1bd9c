/*
 * Event-argument types for file operations. Each derives from FileSystemEventArgs and passes
 * WatcherChangeTypes.Renamed to the base constructor, whatever the operation is. The move and
 * move-replace variants add the old directory and name, and they rebuild OldFullPath on each read.
 * The changed, copy and copy-replace variants add a BigInteger hash. Every added value is set once
 * in the constructor and has a private setter.
 */
using System.IO;
using System.Numerics;

namespace SOLLATRA.EventArgsEx
{
    class FileMoveEventArgs : FileSystemEventArgs
    {
        public FileMoveEventArgs(string directory, string name, string oldDirectory, string oldName)
            : base(WatcherChangeTypes.Renamed, directory, name)
        {
            OldDirectory = oldDirectory;
            OldName = oldName;
        }

        public string OldDirectory { get; private set; }
        public string OldName { get; private set; }
        /// <summary>
        /// Path.Combine returns OldName alone if it is a rooted path, and throws if either part is
        /// null.
        /// </summary>
        public string OldFullPath { get { return Path.Combine(OldDirectory, OldName); } }
    }

    class FileMoveReplaceEventArgs : FileSystemEventArgs
    {
        public FileMoveReplaceEventArgs(string directory, string name, string oldDirectory, string oldName)
            : base(WatcherChangeTypes.Renamed, directory, name)
        {
            OldDirectory = oldDirectory;
            OldName = oldName;
        }

        public string OldDirectory { get; private set; }
        public string OldName { get; private set; }
        public string OldFullPath { get { return Path.Combine(OldDirectory, OldName); } }
    }

    class FileChangedEventArgs : FileSystemEventArgs
    {
        /// <summary>
        /// Directory and name go to the base class, which builds FullPath from them; the hash is
        /// stored unchanged.
        /// </summary>
        public FileChangedEventArgs(string directory, string name, BigInteger hash)
            : base(WatcherChangeTypes.Renamed, directory, name)
        {
            Hash = hash;
        }

        public BigInteger Hash { get; private set; }
    }

    class FileCopyEventArgs : FileSystemEventArgs
    {
        public FileCopyEventArgs(string directory, string name, BigInteger hash)
            : base(WatcherChangeTypes.Renamed, directory, name)
        {
            Hash = hash;
        }

        public BigInteger Hash { get; private set; }
    }

    class FileCopyReplaceEventArgs : FileSystemEventArgs
    {
        public FileCopyReplaceEventArgs(string directory, string name, BigInteger hash)
            : base(WatcherChangeTypes.Renamed, directory, name)
        {
            Hash = hash;
        }

        public BigInteger Hash { get; private set; }
    }
}
