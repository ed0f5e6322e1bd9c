using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// Shows Target upside down, as a mirror image under it; the template paints it with a
    /// flipped VisualBrush.
    /// </summary>
    public class Reflection : Control
    {
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(Visual), typeof(Reflection));

        static Reflection()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Reflection), new FrameworkPropertyMetadata(typeof(Reflection)));
        }

        public Visual Target
        {
            get { return (Visual)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
    }
}
