using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// INFO has the same value as Info, so the two can't be told apart once set.
    /// </summary>
    public enum Severity
    {
        Normal,
        Info,
        INFO = Info,
        MoreInfo,
        Success,
        Warning
    }

    /// <summary>
    /// The side of the bubble its pointer sits on.
    /// </summary>
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// Draws a speech bubble round its child, with a pointer on Side and, unless the Callout it
    /// sits in turns it off, an icon for Severity at the left.
    /// </summary>
    public class CalloutDecorator : Decorator
    {
        /// <summary>
        /// Inherits passes the value down the element tree, so a decorator inside another takes its
        /// Severity and Side unless set itself.
        /// </summary>
        public static readonly DependencyProperty SeverityProperty = DependencyProperty.Register("Severity", typeof(Severity), typeof(CalloutDecorator),
            new FrameworkPropertyMetadata(Severity.Normal,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty SideProperty = DependencyProperty.Register("Side", typeof(Side), typeof(CalloutDecorator),
            new FrameworkPropertyMetadata(Side.Bottom,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits));

        private const double Padding = 8;
        private const double Pointer = 10;
        private const double IconSize = 20;

        public Severity Severity
        {
            get { return (Severity)GetValue(SeverityProperty); }
            set { SetValue(SeverityProperty, value); }
        }

        public Side Side
        {
            get { return (Side)GetValue(SideProperty); }
            set { SetValue(SideProperty, value); }
        }

        /// <summary>
        /// Null when the decorator isn't part of a Callout's template; then every non-Normal
        /// Severity shows its icon, centred vertically.
        /// </summary>
        private Callout Owner { get { return TemplatedParent as Callout; } }

        private bool ShowIcon { get { return Severity != Severity.Normal && (Owner == null || Owner.ShowDefaultIcon); } }

        /// <summary>
        /// Room round the child: padding, the pointer on its side, the icon on the left.
        /// </summary>
        private Thickness Inset
        {
            get
            {
                // Example, Side Bottom with an icon: Left 8+20+8 = 36, Top 8, Right 8, Bottom 8+10
                // = 18.
                var t = new Thickness(Padding + (ShowIcon ? IconSize + Padding : 0), Padding, Padding, Padding);
                switch (Side)
                {
                    case Side.Left: t.Left += Pointer; break;
                    case Side.Top: t.Top += Pointer; break;
                    case Side.Right: t.Right += Pointer; break;
                    default: t.Bottom += Pointer; break;
                }
                return t;
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Thickness t = Inset;
            double w = t.Left + t.Right, h = t.Top + t.Bottom;
            if (Child != null)
            {
                Child.Measure(new Size(Math.Max(0, constraint.Width - w), Math.Max(0, constraint.Height - h)));
                w += Child.DesiredSize.Width;
                h += Child.DesiredSize.Height;
            }
            // The height never drops below 36 (icon plus padding above and below), even with no
            // child.
            return new Size(w, Math.Max(h, IconSize + 2 * Padding));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Thickness t = Inset;
            if (Child != null)
                Child.Arrange(new Rect(t.Left, t.Top, Math.Max(0, arrangeSize.Width - t.Left - t.Right), Math.Max(0, arrangeSize.Height - t.Top - t.Bottom)));
            return arrangeSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Size size = RenderSize;
            var body = new Rect(0, 0, size.Width, size.Height);
            var tip = new Point[3];
            // The body loses a Pointer-wide strip on Side; the tip is a triangle 20 wide at that
            // side's middle, e.g. Left with height 60 gives (10,20), (0,30), (10,40).
            switch (Side)
            {
                case Side.Left:
                    body.X = Pointer; body.Width = Math.Max(0, body.Width - Pointer);
                    tip = new[] { new Point(Pointer, size.Height / 2 - Pointer), new Point(0, size.Height / 2), new Point(Pointer, size.Height / 2 + Pointer) };
                    break;
                case Side.Top:
                    body.Y = Pointer; body.Height = Math.Max(0, body.Height - Pointer);
                    tip = new[] { new Point(size.Width / 2 - Pointer, Pointer), new Point(size.Width / 2, 0), new Point(size.Width / 2 + Pointer, Pointer) };
                    break;
                case Side.Right:
                    body.Width = Math.Max(0, body.Width - Pointer);
                    tip = new[] { new Point(body.Right, size.Height / 2 - Pointer), new Point(size.Width, size.Height / 2), new Point(body.Right, size.Height / 2 + Pointer) };
                    break;
                default:
                    body.Height = Math.Max(0, body.Height - Pointer);
                    tip = new[] { new Point(size.Width / 2 - Pointer, body.Bottom), new Point(size.Width / 2, size.Height), new Point(size.Width / 2 + Pointer, body.Bottom) };
                    break;
            }

            var pointer = new StreamGeometry();
            using (StreamGeometryContext ctx = pointer.Open())
            {
                ctx.BeginFigure(tip[0], true, true);
                ctx.PolyLineTo(tip, false, false);
            }
            // The union makes one outline, so no border line is drawn across the pointer's base.
            Geometry bubble = new CombinedGeometry(GeometryCombineMode.Union, new RectangleGeometry(body, 4, 4), pointer);
            dc.DrawGeometry(Brushes.White, new Pen(Brushes.Gray, 1), bubble);

            if (!ShowIcon)
                return;

            Brush color;
            string glyph;
            switch (Severity)
            {
                case Severity.Success: color = Brushes.Green; glyph = "\u2713"; break;
                case Severity.Warning: color = Brushes.Orange; glyph = "!"; break;
                case Severity.MoreInfo: color = Brushes.SteelBlue; glyph = "?"; break;
                // Info lands here; Normal never reaches this switch because ShowIcon is false for
                // it.
                default: color = Brushes.SteelBlue; glyph = "i"; break;
            }

            double top;
            switch (Owner != null ? Owner.IconVerticalAlignment : VerticalAlignment.Center)
            {
                case VerticalAlignment.Top: top = body.Top + Padding; break;
                case VerticalAlignment.Bottom: top = body.Bottom - Padding - IconSize; break;
                default: top = body.Top + (body.Height - IconSize) / 2; break;
            }
            var center = new Point(body.Left + Padding + IconSize / 2, top + IconSize / 2);
            dc.DrawEllipse(color, null, center, IconSize / 2, IconSize / 2);
            // A size 14 glyph on the 20-wide disc, centred by its measured width and height.
            var text = new FormattedText(glyph, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 14, Brushes.White);
            dc.DrawText(text, new Point(center.X - text.Width / 2, center.Y - text.Height / 2));
        }
    }
}
