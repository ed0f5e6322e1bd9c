/*
 * A user control that exposes a uint Content dependency property with a default of 0 for XAML
 * binding; its scroll handler only shows a message box and does not change Content.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for SpinBoxControl.xaml
    /// </summary>
    public partial class SpinBoxControl : UserControl
    {       
        /// <summary>
        /// The default is cast to uint because WPF rejects a default value whose type differs from
        /// the registered uint type.
        /// </summary>
        public static DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(uint),
                                                                      typeof(SpinBoxControl), new PropertyMetadata((uint)0));

        public uint Content
        {
            get
            {
                return Convert.ToUInt32(GetValue(ContentProperty));
            }
            set
            {
                this.SetValue(ContentProperty, value);
            }

        }

        public SpinBoxControl()
        {
            InitializeComponent();
        }

        private void ScrollBar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            MessageBox.Show("Scrolled");
        }
    }
}
