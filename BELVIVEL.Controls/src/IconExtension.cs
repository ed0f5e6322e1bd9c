/*
 * XAML markup extension that turns a path into a BitmapFrame through an ImageUtilities bound to
 * this control assembly; Size is used as both width and height.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

using BELVIVEL.Common;

namespace BELVIVEL.Controls
{
    [MarkupExtensionReturnType(typeof(BitmapFrame))]
    public class IconExtension : MarkupExtension
    {
        private IconExtension()
        {
        }

        public IconExtension(string path)
        {
            this.Path = path;
            // Size starts at 0 and Resolution at 32, and both can be set as named arguments in
            // XAML.
            Size = 0;
            Resolution = 32;
        }

        public string Path { get; set; }

        public int Size { get; set; }
        public int Resolution { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            ImageUtilities oUtils =
                new ImageUtilities(Assembly.GetExecutingAssembly(), true);

            // The same Size value is passed for both dimensions, so the requested image is always
            // square.
            return oUtils.Load<Icon, BitmapFrame>(Path, Size, Size, Resolution);
        }
    }
}
