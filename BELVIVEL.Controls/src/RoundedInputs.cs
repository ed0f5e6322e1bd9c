using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// A text box with the name of its field, used in validation messages.
    /// </summary>
    public class RoundedTextBox : TextBox
    {
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(RoundedTextBox));

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }
    }

    public class RoundedComboBox : ComboBox
    {
    }

    public class RoundedCheckBox : CheckBox
    {
    }
}
