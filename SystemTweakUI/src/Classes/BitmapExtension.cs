/*
 * XAML markup extension that, while the XAML is parsed, loads the image at Path through
 * ImageUtilities with the executing assembly and returns it as a BitmapImage, sized by the
 * optional Width and Height properties.
 */
using BELVIVEL.Common;
using System;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace SystemTweakUI.Classes
{
    [MarkupExtensionReturnType(typeof(BitmapImage))]
    public class BitmapExtension : MarkupExtension
    {
        public BitmapExtension(string path) {
            this.Path = path;
            // Width and Height start at 0 and can be set as named XAML properties; they reach Load
            // unchanged.
            this.Width = 0;
            this.Height = 0;
        }

        /// <summary>
        /// Private, so XAML has to supply the path as the constructor argument.
        /// </summary>
        private BitmapExtension()
        {
        }

        public string Path { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // A new ImageUtilities is built on each ProvideValue call; the final 0 fills the slot
            // where IconExtension passes its Resolution.
            ImageUtilities utilities = new ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);

            return utilities.Load<System.Drawing.Bitmap, BitmapImage>(this.Path, this.Width, this.Height, 0);
        }
    }
}
