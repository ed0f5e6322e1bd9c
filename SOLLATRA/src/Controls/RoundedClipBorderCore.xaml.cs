/*
 * Code-behind for the inner control of RoundedClipBorder, which keeps its border's rectangular
 * clip matched to the border's actual size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for RoundedClipBorderCore.xaml
    /// </summary>
    public partial class RoundedClipBorderCore : UserControl
    {
        public RoundedClipBorderCore()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Relies on the sender being a Border whose Clip is a RectangleGeometry. A border resized
        /// to 120x40, for example, gets a clip of (0,0,120,40).
        /// </summary>
        void OnClipBorderSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var borderTmp = sender as Border;
            var rectTmp = borderTmp.Clip as RectangleGeometry;
            rectTmp.Rect = new Rect(0, 0, borderTmp.ActualWidth, borderTmp.ActualHeight);
        }
    }
}
