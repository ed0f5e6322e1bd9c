/*
 * Templated control that exposes Title, Text and Icon as bindable dependency properties for its
 * style to display; it has no logic beyond registering them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELVIVEL.Controls
{
    public class Banner : Control
    {
        /// <summary>
        /// Registered without metadata, so each of the three properties defaults to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(Banner));
        [Bindable(true), Category("Appearance")]
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Banner));
        [Bindable(true), Category("Appearance")]
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(Banner));
        [Bindable(true), Category("Appearance")]
        public ImageSource Icon { get { return (ImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        static Banner()
        {
            // Overriding DefaultStyleKey makes WPF look up the theme style keyed by Banner instead
            // of Control, so the control's look comes from a style for this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Banner), new FrameworkPropertyMetadata(typeof(Banner)));
        }
    }
}
