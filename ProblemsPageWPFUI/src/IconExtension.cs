/*
 * XAML markup extension that loads an icon resource from the executing assembly through
 * ImageUtilities as a System.Drawing.Icon and returns a WPF BitmapFrame. Size starts at 0 and
 * Resolution at 32 unless set in markup.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BELVIVEL.Common;

namespace ProblemsPageWPFUI
{
    [
        MarkupExtensionReturnType(typeof(BitmapFrame))
    ]
    public class IconExtension : MarkupExtension
    {
        private IconExtension() {}

        public IconExtension(string path)
        {
            Path = path;
            Size = 0;
            Resolution = 32;
        }

        public string Path { get; set; }
        public int Size { get; set; }
        public int Resolution { get; set; }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            ImageUtilities imageUtil =
                new ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);
            // Size is passed for both width and height, so the requested frame is square.
            return imageUtil.Load<System.Drawing.Icon, BitmapFrame>
                   (Path, Size, Size, Resolution);
        }
    }
}
