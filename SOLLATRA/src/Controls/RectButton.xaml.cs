/*
 * Button subclass whose static constructor overrides DefaultStyleKey, so WPF looks up a default
 * style keyed by RectButton rather than Button.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for RectButton.xaml
    /// </summary>
    public partial class RectButton : Button
    {
        static RectButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RectButton), new FrameworkPropertyMetadata(typeof(RectButton)));
        }
        public RectButton()
        {
            InitializeComponent();
        }

    }
}
