using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// A progress bar control that utilizes one of its templates to create an animated 'BarberPole' progress indicator.
    /// </summary>
    [TemplatePart(Name = "PART_Storyboard", Type = typeof(Storyboard))]
    public partial class BarberPoleProgressBar : ProgressBar
    {
        #region Public Properties

        #region AnimationEnabled

        /// <summary>
        /// The dependency property for the AnimationEnabled property.
        /// </summary>
        public static readonly DependencyProperty AnimationEnabledProperty = DependencyProperty.Register("AnimationEnabled", typeof(bool), typeof(BarberPoleProgressBar), new UIPropertyMetadata(true));

        /// <summary>
        /// Whether the bar animation runs. When false, the animation is slowed to a standstill.
        /// </summary>
        public bool AnimationEnabled { get { return (bool)GetValue(AnimationEnabledProperty); } set { SetValue(AnimationEnabledProperty, value); } }

        #endregion AnimationEnabled

        #region AnimationBackground

        /// <summary>
        /// The dependency property for the AnimationBackground property.
        /// </summary>
        public static readonly DependencyProperty AnimationBackgroundProperty = DependencyProperty.Register("AnimationBackground", typeof(Brush), typeof(BarberPoleProgressBar), new UIPropertyMetadata(new SolidColorBrush(Colors.White)));
        /// <summary>
        /// The animation background color of the of the bar animation. Used in conjunction with the AnimationForeground color.
        /// </summary>
        public Brush AnimationBackground { get { return (Brush)GetValue(AnimationBackgroundProperty); } set { SetValue(AnimationBackgroundProperty, value); } }

        #endregion AnimationBackground

        #region AnimationForeground

        /// <summary>
        /// The the dependency property for the AnimationForeground property.
        /// </summary>
        public static readonly DependencyProperty AnimationForegroundProperty = DependencyProperty.Register("AnimationForeground", typeof(Brush), typeof(BarberPoleProgressBar), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
        /// <summary>
        /// The Animation foreground of the bar  animation. Used in conjunction with the AnimationBackground color.
        /// </summary>
        public Brush AnimationForeground { get { return (Brush)GetValue(AnimationForegroundProperty); } set { SetValue(AnimationForegroundProperty, value); } }

        #endregion AnimationForeground

        #region ProgressBackground

        /// <summary>
        /// The dependency property for the ProgressBackground property.
        /// </summary>
        public static readonly DependencyProperty ProgressBackgroundProperty = DependencyProperty.Register("ProgressBackground", typeof(Color), typeof(BarberPoleProgressBar), new UIPropertyMetadata(Colors.Black));
        /// <summary>
        /// The background color.
        /// </summary>
        public Color ProgressBackground { get { return (Color)GetValue(ProgressBackgroundProperty); } set { SetValue(ProgressBackgroundProperty, value); } }

        #endregion ProgressBackground

        #region ProgressBorderBrush

        /// <summary>
        /// The dependency property for the ProgressBorder property.
        /// </summary>
        public static readonly DependencyProperty ProgressBorderBrushProperty = DependencyProperty.Register("ProgressBorderBrush", typeof(Brush), typeof(BarberPoleProgressBar), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
        /// <summary>
        /// The border brush.
        /// </summary>
        public Brush ProgressBorderBrush { get { return (Brush)GetValue(ProgressBorderBrushProperty); } set { SetValue(ProgressBorderBrushProperty, value); } }

        #endregion ProgressBorderBrush

        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Set in OnApplyTemplate and checked there, so it is never null once a template has been
        /// applied.
        /// </summary>
        private Storyboard m_Storyboard;

        #endregion Private Fields

        #region Public Constructors

        public BarberPoleProgressBar()
        {
            InitializeComponent();

            // Stops run top to bottom, from StartPoint (0,0) to EndPoint (0,1). Each brush has the
            // same color at 0 and 1 and a lighter band 40% of the way down.
            var gradientBrush = new LinearGradientBrush();

            gradientBrush.StartPoint = new Point(0, 0);
            gradientBrush.EndPoint = new Point(0, 1);
            gradientBrush.SpreadMethod = GradientSpreadMethod.Pad;
            gradientBrush.ColorInterpolationMode = ColorInterpolationMode.SRgbLinearInterpolation;

            GradientStop stop;

            stop = new GradientStop((Color)ColorConverter.ConvertFromString("#009899"), 0.0);
            gradientBrush.GradientStops.Add(stop);
            stop = new GradientStop((Color)ColorConverter.ConvertFromString("#43B3B4"), 0.4);
            gradientBrush.GradientStops.Add(stop);
            stop = new GradientStop((Color)ColorConverter.ConvertFromString("#009899"), 1.0);
            gradientBrush.GradientStops.Add(stop);

            // These values are set locally, so they win over the registered White and Red defaults
            // and over style setters.
            SetValue(AnimationForegroundProperty, gradientBrush);

            gradientBrush = new LinearGradientBrush();

            gradientBrush.StartPoint = new Point(0, 0);
            gradientBrush.EndPoint = new Point(0, 1);
            gradientBrush.SpreadMethod = GradientSpreadMethod.Pad;
            gradientBrush.ColorInterpolationMode = ColorInterpolationMode.SRgbLinearInterpolation;
            stop = new GradientStop((Color)ColorConverter.ConvertFromString("#1A5E5F"), 0.0);
            gradientBrush.GradientStops.Add(stop);
            stop = new GradientStop((Color)ColorConverter.ConvertFromString("#41797A"), 0.4);
            gradientBrush.GradientStops.Add(stop);
            stop = new GradientStop((Color)ColorConverter.ConvertFromString("#1A5E5F"), 1.0);
            gradientBrush.GradientStops.Add(stop);

            SetValue(AnimationBackgroundProperty, gradientBrush);
        }

        /// <summary>
        /// The template must supply a DrawingBrush named PART_ProgressBrush and a Storyboard named
        /// PART_Storyboard. If either is missing, an exception is thrown.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var brush = (DrawingBrush)GetTemplateChild("PART_ProgressBrush");
            if (brush != null)
            {
                // Each stripe tile is 26 units wide and as tall as the control's Height.
                brush.Viewport = new Rect(0, 0, 26, Height);
            }
            else
            {
                throw new NullReferenceException("BarberPoleProgressBar's DrawingBrush is null!");
            }

            m_Storyboard = (Storyboard)GetTemplateChild("PART_Storyboard");
            if (m_Storyboard == null)
            {
                throw new NullReferenceException("BarberPoleProgressBar's Storyboard is null!");
            }

            // AnimationEnabled is read only here, so changing it after the template is applied has
            // no effect until the template is applied again. The first storyboard child must be a
            // DoubleAnimation.
            if (AnimationEnabled == false)
            {
                var animation = (DoubleAnimation)m_Storyboard.Children[0];
                // TimeSpan(days, hours, minutes, seconds) adds up to about 103 days 4 h 40 min 39
                // s. The stripes move so slowly that they look still.
                animation.Duration = new Duration(new TimeSpan(99, 99, 99, 99));
            }
        }

        #endregion Public Constructors
    }
}
