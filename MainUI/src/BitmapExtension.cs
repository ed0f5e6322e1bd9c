/*
 * A XAML markup extension that yields a BitmapImage for the Path given in markup by passing Path,
 * Width and Height to ImageUtilities, which is bound to the executing assembly. Each ProvideValue
 * call builds a new ImageUtilities.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Controls;

namespace MainUI
{
    [MarkupExtensionReturnType(typeof(BitmapImage))]
    public class BitmapExtension : MarkupExtension
    {
        private BitmapExtension()
        {
        }

        public BitmapExtension(string path)
        {
            Path = path;
            // Width and Height stay 0 unless markup sets them, and they are passed to Load as they
            // stand.
            Width = 0;
            Height = 0;
        }

        public string Path
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            BELVIVEL.Common.ImageUtilities oImageUtil = new BELVIVEL.Common.ImageUtilities(Assembly.GetExecutingAssembly(), true);
            return oImageUtil.Load<System.Drawing.Bitmap, BitmapImage>(Path, Width, Height, 0);
        }
    }
}
