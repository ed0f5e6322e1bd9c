/*
 * Button that shows Value as a charge level with a percentage label and an optional lightning
 * bolt. Value changes run Update, which animates a RectangleGeometry and a TextBlock taken from
 * the template. BoltVisibleValue_bool drives the read-only mProp_LightningBolt_Visibility, which
 * the template can bind to. Both callbacks redraw only after OnApplyTemplate has found the
 * template parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BELVIVEL.Controls
{
    public class Battery : Button
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Battery),
            new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnValuePropertyChanged), new CoerceValueCallback(OnCoerceValueProperty)));

        RectangleGeometry m_oRectangleGeometry;
        TextBlock m_oTextBlock;

        /// <summary>
        /// Static field initializers run before this body, so ValueProperty and the read-only
        /// visibility key already exist when BoltVisibleValue_boolProperty is registered here. Its
        /// default of true matches the read-only property's default of Visible.
        /// </summary>
        static Battery()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Battery), new FrameworkPropertyMetadata(typeof(Battery)));

            BoltVisibleValue_boolProperty = DependencyProperty.Register("BoltVisibleValue_bool", typeof(bool), typeof(Battery),
                new FrameworkPropertyMetadata(true,
                    new PropertyChangedCallback(OnBoltVisiblePropertyChanged)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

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
            Battery oBattery = d as Battery;
            
            if (oBattery.m_oTextBlock != null)
            {
                oBattery.Update();
            }
        }

        /// <summary>
        /// Rounds to two decimals and then clamps to 0..1, so 0.456 is stored as 0.46 and 1.5 as
        /// 1.0.
        /// </summary>
        private static object OnCoerceValueProperty(DependencyObject d, object baseValue)
        {
            return Math.Max(0.0, Math.Min(1.0, Math.Round((double)baseValue, 2)));
        }

        #region Bolt visible

        /// <summary>
        /// Icon for the mProp_LightningBolt
        /// Visibility = Visible
        /// </summary>
        public Visibility mProp_LightningBolt_Visibility
        {
            get { return (Visibility)GetValue(mProp_LightningBolt_VisibilityProperty); }
            private set { SetValue(mProp_LightningBolt_VisibilityPropertyKey, value); }
        }

        /// <summary>
        /// The key stays private so that only this class can set the visibility. It must stay
        /// declared above mProp_LightningBolt_VisibilityProperty, because static initializers run
        /// in textual order and that initializer reads the key.
        /// </summary>
        private static readonly DependencyPropertyKey mProp_LightningBolt_VisibilityPropertyKey = DependencyProperty.RegisterReadOnly("mProp_LightningBolt_Visibility", typeof(Visibility), typeof(Battery),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty mProp_LightningBolt_VisibilityProperty = mProp_LightningBolt_VisibilityPropertyKey.DependencyProperty;

        public static readonly DependencyProperty BoltVisibleValue_boolProperty;

        /// <summary>
        /// Public flag that controls whether the bolt is shown; the template is expected to read
        /// the read-only visibility rather than this flag.
        /// </summary>
        public bool BoltVisibleValue_bool
        {
            get { return (bool)GetValue(BoltVisibleValue_boolProperty); }
            set { SetValue(BoltVisibleValue_boolProperty, value); }
        }

        /// <summary>
        /// Property to toggle if an icon is Visible or Hidden. True = Visible, false = Hidden
        /// </summary>
        private static void OnBoltVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Battery oBattery = d as Battery;

            // Maps true to Visible and false to Hidden. Hidden still reserves the element's layout
            // space, unlike Collapsed.
            if (oBattery.BoltVisibleValue_bool)
            {
                oBattery.mProp_LightningBolt_Visibility = Visibility.Visible;
            }
            else
            {
                oBattery.mProp_LightningBolt_Visibility = Visibility.Hidden;
            }

            // Also reruns the fill animation and label fade, guarded in the same way as Value
            // changes.
            if (oBattery.m_oTextBlock != null)
            {
                oBattery.Update();
            }
        }

        #endregion

        private void Update()
        {
            #region Update Bolt visible

            // Keeps the read-only visibility in step with the flag on every update, including the
            // first one called from OnApplyTemplate.
            if (BoltVisibleValue_bool)
            {
                mProp_LightningBolt_Visibility = Visibility.Visible;
            }
            else
            {
                mProp_LightningBolt_Visibility = Visibility.Hidden;
            }

            #endregion


            int width = 46;
            int height = 94;
            double percent = Value;
            // With height 94 this is top = 90 - 85 * percent: 0 gives 90, 0.5 gives 47.5 and 1
            // gives 5.
            double top = (height - 4) - ((height - 9) * percent);

            var cr = new Rect(0, top, width, height);
            var cd = new Duration(TimeSpan.FromSeconds(2));
            var animation1 = new RectAnimation(cr, cd)
            {
                DecelerationRatio = 1.0
            };
            var animation2 = new DoubleAnimation(0, 1, cd)
            {
                AccelerationRatio = 1.0
            };

            // At 0.25 or more the label sits 4 below the fill top; below that it sits 28 above it.
            // For example, 0.2 gives top 73 and margin 45.
            var margin = new Thickness(0, ((percent >= 0.25) ? (top + 4) : (top - 28)), 0, 0);

            m_oRectangleGeometry.BeginAnimation(RectangleGeometry.RectProperty, animation1);
            m_oTextBlock.BeginAnimation(OpacityProperty, animation2);
            m_oTextBlock.Margin = margin;
            m_oTextBlock.Foreground = (percent < 0.25) ? Brushes.White : Brushes.Black;
            m_oTextBlock.Text = (percent * 100.0).ToString("N0") + "%";
        }
    }
}
