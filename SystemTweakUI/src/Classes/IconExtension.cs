/*
 * XAML markup extension that loads the icon at Path through ImageUtilities with the executing
 * assembly and returns it as a BitmapFrame, with Size used for both width and height and
 * Resolution defaulting to 32.
 */
using BELVIVEL.Common;
using System;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace SystemTweakUI.Classes
{
    [MarkupExtensionReturnType(typeof(BitmapFrame))]
    public class IconExtension : MarkupExtension
    {
        public IconExtension(string path) {
            this.Path = path;
            this.Size = 0;
            this.Resolution = 32;
        }

        /// <summary>
        /// Private, so XAML has to supply the path as the constructor argument.
        /// </summary>
        private IconExtension()
        {
        }

        public string Path { get; set; }

        public int Size { get; set; }

        public int Resolution { get; set; }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            ImageUtilities utilities = new ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);

            // Size fills both the width and the height arguments; Resolution goes in the slot that
            // BitmapExtension leaves at 0.
            return utilities.Load<System.Drawing.Icon, BitmapFrame>(this.Path, this.Size, this.Size, this.Resolution);
        }
    }
}
