using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace BrokenShortcutCleanerUI.Classes
{
    /// <summary>
    /// The ready drives and the broken shortcuts found on them. ScanDrive walks one drive on a
    /// worker thread; every event and collection change is raised through the synchronization
    /// context of the thread that created the data set (directly when there is none).
    /// </summary>
    public class BrokenShortcutsDataSet : INotifyPropertyChanged
    {
        public delegate void TotalBrokenShortcutsEventHandle( object sender, EventArgs e );
        public delegate void ScanningFileEventHandle( object sender, EventArgs e );
        public delegate void ScanningFolerEventHandle( object sender, EventArgs e );
        public delegate void ScanningFinishedEventHandle( object sender, EventArgs e );

        public event TotalBrokenShortcutsEventHandle TotalBrokenShortcutsChangedEvent;
        public event ScanningFileEventHandle ScanningFileEvent;
        public event ScanningFolerEventHandle ScanningFolderEvent;
        public event ScanningFinishedEventHandle ScanningFinishedEvent;

        public BrokenShortcutsDataSet()
        {
            // Captured here, so the data set must be created on the thread that is to receive its
            // events, normally the UI thread.
            _context = SynchronizationContext.Current;

            List<TargetDriveInfoEx> vecDrives = new List<TargetDriveInfoEx>();
            foreach( DriveInfo driveInfo in DriveInfo.GetDrives() )
            {
                try
                {
                    // Reading IsReady or VolumeLabel can throw for drives that vanish or deny
                    // access, and such drives are left out of the list.
                    if( driveInfo.IsReady )
                        vecDrives.Add( new TargetDriveInfoEx( driveInfo.Name, (int)driveInfo.DriveType, driveInfo.VolumeLabel ) );
                }
                catch( IOException ) { }
                catch( UnauthorizedAccessException ) { }
            }
            DriveInfoExVec = vecDrives;
        }

        public IEnumerable<TargetDriveInfoEx> DriveInfoExVec { get; private set; }

        public uint TotalShortcuts
        {
            // Enumerable.Sum has no uint overload, so each count is widened to long and the total
            // is cast back.
            get { return (uint)DriveInfoExVec.Sum( d => (long)d.AllShortcuts ); }
        }

        public uint TotalBrokenShortcuts
        {
            get { return (uint)DriveInfoExVec.Sum( d => d.BrokenShortItemExVec.Count ); }
        }

        public uint RemovedBrokenShortcuts { get; private set; }
        public string ScanningDir { get; private set; }
        public string ScanningFile { get; private set; }

        /// <summary>
        /// Starts scanning one drive for broken .lnk files and returns at once.
        /// ScanningFinishedEvent is raised when the drive is done, unless StopScan came first.
        /// </summary>
        public void ScanDrive( TargetDriveInfoEx driveItem )
        {
            // The thread keeps its own source, so a later ScanDrive that replaces _cts does not
            // change this scan's token. StopScan then cancels only the latest scan.
            CancellationTokenSource cts = new CancellationTokenSource();
            _cts = cts;
            // A progress post dropped by cancellation never clears the flag, so without this reset
            // a new scan after StopScan would show no progress.
            _nProgressPending = 0;

            Thread scanThread = new Thread( () =>
            {
                uint nAll = 0;
                ScanFolder( driveItem.Name, driveItem, cts.Token, ref nAll );
                // Progress posts may be skipped, so the final count is written here to make
                // AllShortcuts exact once the drive is done.
                Post( cts.Token, () => { driveItem.AllShortcuts = nAll; if( null != ScanningFinishedEvent ) ScanningFinishedEvent( this, EventArgs.Empty ); } );
            } );
            scanThread.IsBackground = true;
            scanThread.Start();
        }

        /// <summary>
        /// Ends the running scan; no event of it is raised afterwards.
        /// </summary>
        public void StopScan()
        {
            if( null != _cts )
                _cts.Cancel();
        }

        /// <summary>
        /// Deletes the shortcut file and counts it. The item stays in its drive's list.
        /// </summary>
        public void RemoveLinkFile( BrokenShortcutItemEx item )
        {
            try
            {
                File.Delete( item.LinkPath );
            }
            catch( IOException ) { return; }
            catch( UnauthorizedAccessException ) { return; }

            // File.Delete does not throw when the file is already gone, so such an item is counted
            // as removed too. This change is raised on the calling thread, not through the
            // context.
            RemovedBrokenShortcuts++;
            OnPropertyChanged( "RemovedBrokenShortcuts" );
        }

        void ScanFolder( string strDir, TargetDriveInfoEx driveItem, CancellationToken token, ref uint nAll )
        {
            if( token.IsCancellationRequested )
                return;

            PostProgress( token, () => { ScanningDir = strDir; if( null != ScanningFolderEvent ) ScanningFolderEvent( this, EventArgs.Empty ); } );

            string[] vecFiles, vecDirs;
            try
            {
                // If either listing fails, the whole folder is skipped, including its subfolders.
                vecFiles = Directory.GetFiles( strDir, "*.lnk" );
                vecDirs = Directory.GetDirectories( strDir );
            }
            catch( Exception ) // folders that cannot be listed are skipped
            {
                return;
            }

            foreach( string strFile in vecFiles )
            {
                if( token.IsCancellationRequested )
                    return;

                // A lambda cannot capture a ref parameter, so the count is copied. The copy also
                // fixes the value shown for this file.
                uint nSoFar = ++nAll;
                PostProgress( token, () => { ScanningFile = strFile; driveItem.AllShortcuts = nSoFar; if( null != ScanningFileEvent ) ScanningFileEvent( this, EventArgs.Empty ); } );

                string strTarget = ReadLinkTarget( strFile );
                // Links with no readable file-system target are counted in AllShortcuts but never
                // listed as broken.
                if( null == strTarget || File.Exists( strTarget ) || Directory.Exists( strTarget ) )
                    continue;

                BrokenShortcutItemEx item = new BrokenShortcutItemEx() { LinkPath = strFile, TargetPath = strTarget };
                Post( token, () =>
                {
                    driveItem.BrokenShortItemExVec.Add( item );
                    driveItem.BrokenShortcuts++;
                    if( null != TotalBrokenShortcutsChangedEvent )
                        TotalBrokenShortcutsChangedEvent( this, EventArgs.Empty );
                } );
            }

            foreach( string strSubDir in vecDirs )
            {
                try
                {
                    // junctions and symbolic links are not followed
                    if( 0 != ( File.GetAttributes( strSubDir ) & FileAttributes.ReparsePoint ) )
                        continue;
                }
                catch( Exception )
                {
                    continue;
                }

                // Recursion depth follows folder depth.
                ScanFolder( strSubDir, driveItem, token, ref nAll );
            }
        }

        void Post( CancellationToken token, Action action )
        {
            if( token.IsCancellationRequested )
                return;

            // With no context, the action runs at once on the scanning thread.
            if( null == _context )
                action();
            else
                _context.Post( _ => { if( !token.IsCancellationRequested ) action(); }, null );
        }

        /// <summary>
        /// Progress texts are posted only when the previous one has been shown, so a fast walk
        /// does not flood the UI thread.
        /// </summary>
        void PostProgress( CancellationToken token, Action action )
        {
            // Exchange sets the flag and returns the old value. Only the caller that found it
            // clear posts, so at most one progress update waits at a time.
            if( 0 != Interlocked.Exchange( ref _nProgressPending, 1 ) )
                return;

            // The flag is cleared before the action runs, so the walk can queue the next update as
            // soon as this one starts.
            Post( token, () => { _nProgressPending = 0; action(); } );
        }

        /// <summary>
        /// Reads the file-system target of a shell link (MS-SHLLINK): LinkInfo's LocalBasePath, or
        /// its CommonNetworkRelativeLink NetName, followed by CommonPathSuffix. Returns null when the
        /// link has no file-system target (shell items) or cannot be read.
        /// </summary>
        static string ReadLinkTarget( string strLinkFile )
        {
            try
            {
                byte[] data = File.ReadAllBytes( strLinkFile );
                // A link starts with its 0x4C-byte header size; anything shorter or with another
                // size is not read as a link.
                if( data.Length < 0x4C || 0x4C != BitConverter.ToInt32( data, 0 ) )
                    return null;

                const int HasLinkTargetIDList = 0x1, HasLinkInfo = 0x2, ForceNoLinkInfo = 0x100;
                // LinkFlags sit at offset 20 of the header.
                int nFlags = BitConverter.ToInt32( data, 20 );
                if( 0 == ( nFlags & HasLinkInfo ) || 0 != ( nFlags & ForceNoLinkInfo ) )
                    return null;

                int nPos = 0x4C;
                if( 0 != ( nFlags & HasLinkTargetIDList ) )
                    nPos += 2 + BitConverter.ToUInt16( data, nPos );

                // Offsets inside LinkInfo are relative to its start at nPos. A header size of 0x24
                // or more means the Unicode offsets at +28 and +32 are present.
                int nHeaderSize = BitConverter.ToInt32( data, nPos + 4 );
                int nInfoFlags = BitConverter.ToInt32( data, nPos + 8 );
                bool bUnicode = nHeaderSize >= 0x24;
                string strSuffix = bUnicode ? ReadUnicode( data, nPos + BitConverter.ToInt32( data, nPos + 32 ) )
                                            : ReadAnsi( data, nPos + BitConverter.ToInt32( data, nPos + 24 ) );

                if( 0 != ( nInfoFlags & 0x1 ) ) // VolumeIDAndLocalBasePath
                {
                    string strBase = bUnicode ? ReadUnicode( data, nPos + BitConverter.ToInt32( data, nPos + 28 ) )
                                              : ReadAnsi( data, nPos + BitConverter.ToInt32( data, nPos + 16 ) );
                    return strBase + strSuffix;
                }

                if( 0 != ( nInfoFlags & 0x2 ) ) // CommonNetworkRelativeLinkAndPathSuffix
                {
                    int nNet = nPos + BitConverter.ToInt32( data, nPos + 20 );
                    int nNetNameOffset = BitConverter.ToInt32( data, nNet + 8 );
                    // A NetNameOffset above 0x14 means the Unicode name offset at +20 is present.
                    string strNetName = ( nNetNameOffset > 0x14 ) ? ReadUnicode( data, nNet + BitConverter.ToInt32( data, nNet + 20 ) )
                                                                  : ReadAnsi( data, nNet + nNetNameOffset );
                    // Example: net name \\srv\share and suffix docs\a.txt give
                    // \\srv\share\docs\a.txt.
                    return ( 0 == strSuffix.Length ) ? strNetName : strNetName + "\\" + strSuffix;
                }

                return null;
            }
            catch( Exception )
            {
                // Any out-of-range offset in a malformed file ends here as null, so such a link is
                // never reported as broken.
                return null;
            }
        }

        static string ReadAnsi( byte[] data, int nOffset )
        {
            // With no zero byte, IndexOf returns -1, the length turns negative and GetString
            // throws. ReadLinkTarget turns that into null.
            int nEnd = Array.IndexOf( data, (byte)0, nOffset );
            return Encoding.Default.GetString( data, nOffset, nEnd - nOffset );
        }

        static string ReadUnicode( byte[] data, int nOffset )
        {
            int nEnd = nOffset;
            // Steps two bytes at a time to a 16-bit zero. Running off the end throws, which
            // ReadLinkTarget also turns into null.
            while( 0 != data[nEnd] || 0 != data[nEnd + 1] )
                nEnd += 2;
            return Encoding.Unicode.GetString( data, nOffset, nEnd - nOffset );
        }

        private readonly SynchronizationContext _context;
        private CancellationTokenSource _cts;
        private int _nProgressPending;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( string strProperty )
        {
            if( null != PropertyChanged )
                PropertyChanged( this, new PropertyChangedEventArgs( strProperty ) );
        }
    }
}
