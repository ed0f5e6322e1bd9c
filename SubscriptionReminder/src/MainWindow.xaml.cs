/*
 * Shows a one-button window with a localized title and button text, backed by a new view model.
 * Pressing the button calls Renew on that model and then closes the window.
 */
using System.Windows;
using BELVIVEL.Common;

namespace SubscriptionReminder
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = Global.LoadString("IDS_TITLE", LoadStringTransform.None);
            OkButton.Content = Global.LoadString("IDS_OK", LoadStringTransform.None);
            DataContext = new SubscriptionReminderViewModel();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SubscriptionReminderViewModel).Renew();
            Close();
        }
    }
}
