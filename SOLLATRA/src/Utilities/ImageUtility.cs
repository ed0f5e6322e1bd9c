/*
 * Supplies the icons the file lists show: a packaged preview image, a file's associated icon, and
 * small shell icons for a drive and a folder. The preview, disk and folder icons are made on first
 * request and kept in static fields, while file icons are made anew on each call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BELVIVEL.Common;

namespace SOLLATRA.Utilities.ImageUtility
{
    /// <summary>
    /// Icons of the file lists: the file's associated icon, and the shell's disk and folder icons.
    /// </summary>
    static class Utility
    {
        /// <summary>
        /// Null means not made yet, so a failed shell lookup stays null and is tried again on the
        /// next call.
        /// </summary>
        private static ImageSource _previewIcon;
        private static ImageSource _diskIcon;
        private static ImageSource _folderIcon;

        public static ImageSource GetPreviewIcon()
        {
            if (_previewIcon == null)
                _previewIcon = new BitmapImage(new Uri("pack://application:,,,/SOLLATRA;component/Resources/Images/preview.png"));
            return _previewIcon;
        }

        public static ImageSource GetThumbnail(string path)
        {
            try
            {
                // Disposing the Icon releases its handle after conversion. A missing icon or an
                // unreadable path yields null rather than an exception.
                using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
                {
                    if (icon == null)
                        return null;
                    return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ImageSource GetDefaultDiskIcon()
        {
            if (_diskIcon == null)
                _diskIcon = GetShellIcon(Environment.ExpandEnvironmentVariables("%SYSTEMDRIVE%") + @"\", 0);
            return _diskIcon;
        }

        public static ImageSource GetDefaultFolderIcon()
        {
            if (_folderIcon == null)
                _folderIcon = GetShellIcon("folder", 0x10 /* FILE_ATTRIBUTE_DIRECTORY */);
            return _folderIcon;
        }

        private static ImageSource GetShellIcon(string path, uint attributes)
        {
            WinAPI.SHFILEINFO info = new WinAPI.SHFILEINFO();
            // UseFileAttributes makes the shell choose the icon from the name and attributes
            // alone, so "folder" need not exist on disk.
            WinAPI.SHGetFileInfo(path, attributes, ref info, (uint)Marshal.SizeOf(info), WinAPI.SHGFI.Icon | WinAPI.SHGFI.SmallIcon | WinAPI.SHGFI.UseFileAttributes);
            if (info.hIcon == IntPtr.Zero)
                return null;
            BitmapSource bitmap = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The shell hands the caller the icon handle, so it is destroyed once the bitmap has
            // been built from it.
            WinAPI.DestroyIcon(info.hIcon);
            return bitmap;
        }
    }
}
