using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// A title strip: an optional icon and Text, inside HeaderPadding.
    /// </summary>
    public class Header : Control
    {
        /// <summary>
        /// Text has no default, so it is null until set.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Header));
        /// <summary>
        /// Defaults to 8 on every side.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty = DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(Header),
            new FrameworkPropertyMetadata(new Thickness(8)));
        public static readonly DependencyProperty ShowIconProperty = DependencyProperty.Register("ShowIcon", typeof(bool), typeof(Header),
            new FrameworkPropertyMetadata(true));

        static Header()
        {
            // The look comes from the theme dictionary this assembly declares in ThemeInfo;
            // without a style there the control renders nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Header), new FrameworkPropertyMetadata(typeof(Header)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Thickness HeaderPadding
        {
            get { return (Thickness)GetValue(HeaderPaddingProperty); }
            set { SetValue(HeaderPaddingProperty, value); }
        }

        public bool ShowIcon
        {
            get { return (bool)GetValue(ShowIconProperty); }
            set { SetValue(ShowIconProperty, value); }
        }
    }
}
