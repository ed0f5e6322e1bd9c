/*
 * ContentControl whose dependency properties describe a callout's severity, pointing side and icon
 * placement for its default style. Severity and Side are the same properties CalloutDecorator
 * defines, added to this type with their own defaults.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
    public class Callout : ContentControl
    {
        /// <summary>
        /// AddOwner reuses CalloutDecorator's property identity. Inherits lets elements beneath a
        /// Callout that read the same property pick up its value without a binding, and changes
        /// trigger both re-measure and re-render.
        /// </summary>
        public static readonly DependencyProperty SeverityProperty = CalloutDecorator.SeverityProperty.AddOwner(
            typeof(Callout),
            new FrameworkPropertyMetadata(Severity.Normal,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defaults to Bottom on Callout, whatever default CalloutDecorator registers for itself.
        /// </summary>
        public static readonly DependencyProperty SideProperty =
            CalloutDecorator.SideProperty.AddOwner(
                typeof(Callout),
                new FrameworkPropertyMetadata(Side.Bottom,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// ShowDefaultIcon defaults to true and IconVerticalAlignment to Center. Both only mark
        /// render as affected, so changing them does not request a new measure.
        /// </summary>
        public static readonly DependencyProperty ShowDefaultIconProperty = DependencyProperty.Register("ShowDefaultIcon", typeof(bool), typeof(Callout), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconVerticalAlignmentProperty = DependencyProperty.Register(
            "IconVerticalAlignment", typeof(VerticalAlignment), typeof(Callout),
            new FrameworkPropertyMetadata(VerticalAlignment.Center,
                FrameworkPropertyMetadataOptions.AffectsRender));

        static Callout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Callout), new FrameworkPropertyMetadata(typeof(Callout)));
        }

        public Severity Severity
        {
            get { return (Severity)this.GetValue(SeverityProperty); }
            set { SetValue(SeverityProperty, value); }
        }

        public Side Side
        {
            get { return (Side)this.GetValue(SideProperty); }
            set { SetValue(SideProperty, value); }
        }

        public bool ShowDefaultIcon
        {
            get { return (bool)GetValue(ShowDefaultIconProperty); }
            set { SetValue(ShowDefaultIconProperty, value); }
        }

        public VerticalAlignment IconVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(IconVerticalAlignmentProperty); }
            set { SetValue(IconVerticalAlignmentProperty, value); }
        }
    }
}
