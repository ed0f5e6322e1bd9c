/*
 * XAML markup extension that yields a BitmapImage loaded from this assembly's resources through
 * ImageUtilities, building a new ImageUtilities on every evaluation.
 */
using System;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

namespace UpdaterUI
{
    [MarkupExtensionReturnType(typeof(BitmapImage))]
    public class BitmapExtension : MarkupExtension
    {
        /// <summary>
        /// Only the path constructor is public, so XAML must give the path as the positional
        /// argument; Width and Height, which start at 0, can then be set as named properties.
        /// </summary>
        private BitmapExtension()
        {
        }

        public BitmapExtension(string path)
        {
            Path = path;
            Width = 0;
            Height = 0;
        }

        public string Path { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            ImageUtilities imageUtilities = new ImageUtilities(Assembly.GetExecutingAssembly(), true);
            return imageUtilities.Load<System.Drawing.Bitmap, BitmapImage>(Path, Width, Height, 0);
        }
    }
}
