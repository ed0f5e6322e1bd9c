/*
 * XAML markup extension that loads an image resource from the executing assembly through
 * ImageUtilities as a System.Drawing.Bitmap and returns it as a WPF BitmapImage. Path names the
 * resource; Width and Height, both zero unless set in markup, are passed on as the requested size.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BELVIVEL.Common;
using System.Drawing;

namespace ProblemsPageWPFUI
{
    [
        MarkupExtensionReturnType(typeof(BitmapImage))
    ]
    public class BitmapExtension : MarkupExtension
    {
        private BitmapExtension() { }

        public BitmapExtension(string path)
        {
            Path = path;
            Width = 0;
            Height = 0;
        }

        public string Path { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            ImageUtilities imageUtil =
                new ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);
            // The trailing 0 fills the argument slot where IconExtension passes its Resolution;
            // bitmaps pass none.
            return imageUtil.Load<System.Drawing.Bitmap, BitmapImage>
                   (Path, Width, Height, 0);
        }
    }
}
