/*
 * Button that shows Value as a fill level with a percentage label. Value is clamped by coercion,
 * and every change re-runs Update. Update animates the RectangleGeometry and TextBlock found in
 * the template to a height derived from fixed dimensions. Changes made before OnApplyTemplate are
 * only stored; OnApplyTemplate then draws them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BELVIVEL.Controls
{
    public class Barrel : Button
    {
        /// <summary>
        /// Coercion rounds to two decimals and then clamps to 0..1: 0.456 becomes 0.46, 1.234
        /// becomes 1.0 and -0.2 becomes 0.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Barrel),
            new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnValuePropertyChanged), new CoerceValueCallback(OnCoerceValueProperty)));

        private RectangleGeometry m_oRectangleGeometry;
        private TextBlock m_oTextBlock;
        
        static Barrel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Barrel), new FrameworkPropertyMetadata( typeof(Barrel)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template parts are found by name, and the as-casts yield null when a part is
            // absent or of another type.
            m_oRectangleGeometry = this.GetTemplateChild("RectangleGeometry1") as RectangleGeometry;
            m_oTextBlock = this.GetTemplateChild("TextBlock1") as TextBlock;
            
            Update();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Barrel oBarrel = d as Barrel;
            
            // Before the template is applied the text block is null, so Update is skipped and
            // OnApplyTemplate draws the stored value later.
            if (oBarrel.m_oTextBlock != null)
            {
                oBarrel.Update();
            }
        }

        private static object OnCoerceValueProperty(DependencyObject d, object baseValue)
        {
            return Math.Max(0.0, Math.Min(1.0, Math.Round((double)baseValue, 2)));
        }
        
        private void Update()
        {
            int width = 86;
            int height = 168;
            double percent = Value;
            // With height 168 this is top = 164 - 159 * percent: 0 gives 164, 0.5 gives 84.5 and 1
            // gives 5.
            double top = (height - 4) - ((height - 9) * percent);

            var cr = new Rect(0, top, width, height);
            var cd = new Duration(TimeSpan.FromSeconds(2));
            // The rect slides from its current value to the new one over two seconds, slowing to a
            // stop, while the label fades in from transparent and speeds up.
            var animation1 = new RectAnimation(cr, cd)
            {
                DecelerationRatio = 1.0
            };
            var animation2 = new DoubleAnimation(0, 1, cd)
            {
                AccelerationRatio = 1.0
            };

            // At 0.25 or more the label sits 4 below the fill top in black; below that it sits 28
            // above the top in white. For example, 0.1 gives top 148.1 and margin 120.1.
            var margin = new Thickness(0, ((percent >= 0.25) ? (top + 4) : (top - 28)), 0, 0);

            m_oRectangleGeometry.BeginAnimation(RectangleGeometry.RectProperty, animation1);
            m_oTextBlock.BeginAnimation(OpacityProperty, animation2);
            m_oTextBlock.Margin = margin;
            m_oTextBlock.Foreground = (percent < 0.25) ? Brushes.White : Brushes.Black;
            m_oTextBlock.Text = (percent * 100.0).ToString("N0") + "%";
        }
    }
}
