using System.Windows;
using System.Windows.Input;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// A borderless dialog with its own title strip, dragged by its background. The strip's close
    /// button issues ApplicationCommands.Close; the window that wants it binds that command.
    /// </summary>
    public class FramelessWindow : Window
    {
        static FramelessWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FramelessWindow), new FrameworkPropertyMetadata(typeof(FramelessWindow)));
            WindowStyleProperty.OverrideMetadata(typeof(FramelessWindow), new FrameworkPropertyMetadata(WindowStyle.None));
            ResizeModeProperty.OverrideMetadata(typeof(FramelessWindow), new FrameworkPropertyMetadata(ResizeMode.NoResize));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
