using System.Windows;
using System.Windows.Input;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// The suite's window. A transparent window has to be borderless, so allowing transparency
    /// drops the border; a borderless window is dragged by its background.
    /// </summary>
    public class CustomWindow : Window
    {
        static CustomWindow()
        {
            AllowsTransparencyProperty.OverrideMetadata(typeof(CustomWindow), new FrameworkPropertyMetadata(false, OnAllowsTransparencyChanged));
        }

        private static void OnAllowsTransparencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                ((Window)d).WindowStyle = WindowStyle.None;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (WindowStyle == WindowStyle.None && e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
