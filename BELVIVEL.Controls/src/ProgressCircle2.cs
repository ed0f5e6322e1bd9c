using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// A ring that fills clockwise from the top to Percent (0 to 100) and shows the number in its
    /// middle. NaN means indeterminate: a quarter ring keeps turning.
    /// </summary>
    public class ProgressCircle2 : Control
    {
        public static readonly DependencyProperty PercentProperty = DependencyProperty.Register("Percent", typeof(double), typeof(ProgressCircle2),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnPercentChanged));

        static ProgressCircle2()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressCircle2), new FrameworkPropertyMetadata(typeof(ProgressCircle2)));
        }

        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        private static void OnPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oCircle = (ProgressCircle2)d;
            bool bSpin = double.IsNaN((double)e.NewValue);
            // Only a change into or out of NaN matters here; plain number changes just re-render
            // through AffectsRender.
            if (bSpin == double.IsNaN((double)e.OldValue))
                return;

            if (bSpin)
            {
                var oRotate = new RotateTransform();
                // The whole control turns about its centre, one turn per 1.5 s; this replaces any
                // RenderTransform set from outside.
                oCircle.RenderTransformOrigin = new Point(0.5, 0.5);
                oCircle.RenderTransform = oRotate;
                oRotate.BeginAnimation(RotateTransform.AngleProperty,
                    new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.5))) { RepeatBehavior = RepeatBehavior.Forever });
            }
            else
            {
                // Dropping the transform also drops the animation attached to it.
                oCircle.RenderTransform = Transform.Identity;
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            double size = Math.Min(ActualWidth, ActualHeight);
            if (size <= 0)
                return;

            // Size 100 gives a stroke of 10 and a radius of 45, so the stroke's outer edge just
            // reaches the bounds.
            double thickness = size / 10;
            double radius = (size - thickness) / 2;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            dc.DrawEllipse(null, new Pen(Background ?? Brushes.LightGray, thickness), center, radius, radius);

            double percent = Percent;
            bool bSpin = double.IsNaN(percent);
            // 3.6 degrees per percent, clamped to 0..100: 25 gives 90. Indeterminate draws a fixed
            // quarter that the rotation turns.
            double angle = bSpin ? 90 : 3.6 * Math.Max(0, Math.Min(100, percent));
            var pen = new Pen(Foreground ?? Brushes.SteelBlue, thickness);
            // An arc whose end equals its start draws nothing, so a full ring is drawn as an
            // ellipse.
            if (angle >= 360)
            {
                dc.DrawEllipse(null, pen, center, radius, radius);
            }
            else if (angle > 0)
            {
                var arc = new StreamGeometry();
                using (StreamGeometryContext ctx = arc.Open())
                {
                    ctx.BeginFigure(Utils.Offset(Utils.ComputeCartesianCoordinate(0, radius), center.X, center.Y), false, false);
                    ctx.ArcTo(Utils.Offset(Utils.ComputeCartesianCoordinate(angle, radius), center.X, center.Y), new Size(radius, radius), 0,
                        angle > 180, SweepDirection.Clockwise, true, false);
                }
                dc.DrawGeometry(null, pen, arc);
            }

            if (!bSpin)
            {
                // The label uses the unclamped Percent, so 120 shows 120% over a full ring.
                var text = new FormattedText(percent.ToString("N0") + "%", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), size / 5, Foreground ?? Brushes.Black);
                dc.DrawText(text, new Point(center.X - text.Width / 2, center.Y - text.Height / 2));
            }
        }
    }
}
