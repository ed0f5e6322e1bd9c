/*
 * XAML markup extension that turns a path into a BitmapImage by passing it, with optional Width
 * and Height, to an ImageUtilities bound to this control assembly.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

using BELVIVEL.Common;

namespace BELVIVEL.Controls
{
    [MarkupExtensionReturnType(typeof(BitmapImage))]
    public class BitmapExtension : MarkupExtension
    {
        /// <summary>
        /// Keeping the parameterless constructor private means every instance is built through the
        /// path constructor.
        /// </summary>
        private BitmapExtension()
        {
        }

        public BitmapExtension(string path)
        {
            this.Path = path;
            Width = 0;
            Height = 0;
        }

        public string Path { get; set; }

        public int Width { get; set; }
        public int Height { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // GetExecutingAssembly is the assembly that holds this class, not the one whose XAML
            // uses the extension, and a new ImageUtilities is created on every call.
            ImageUtilities oUtils = new ImageUtilities(Assembly.GetExecutingAssembly(), true);

            return oUtils.Load<Bitmap, BitmapImage>(Path, Width, Height, 0);
        }
    }
}
