/*
 * Gets the small shell icon for a drive root and turns it into a WPF image source.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RegistryFixer.Settings.Data
{
    static class Global
    {
        public static ImageSource GetDiskImage(char cLetter)
        {
            string strPath = String.Format(@"{0}:\", cLetter);

            BELVIVEL.Common.WinAPI.SHFILEINFO oInfo = new BELVIVEL.Common.WinAPI.SHFILEINFO();
            // UseFileAttributes makes the shell answer from the path alone rather than opening the
            // drive. Icon combined with SmallIcon asks for the small icon's handle in hIcon.
            BELVIVEL.Common.WinAPI.SHGetFileInfo(strPath, 0, ref oInfo, (uint)Marshal.SizeOf(oInfo), BELVIVEL.Common.WinAPI.SHGFI.Icon | BELVIVEL.Common.WinAPI.SHGFI.SmallIcon | BELVIVEL.Common.WinAPI.SHGFI.UseFileAttributes);

            System.Windows.Media.Imaging.BitmapSource oBitmap = Imaging.CreateBitmapSourceFromHIcon(oInfo.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The native icon handle is released only after the bitmap source has been built from
            // it.
            BELVIVEL.Common.WinAPI.DestroyIcon(oInfo.hIcon);

            return oBitmap;
        }
    }
}
