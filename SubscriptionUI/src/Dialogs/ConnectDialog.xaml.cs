/*
 * Frameless status window that binds to itself: it shows the product name from Config and status
 * text set through setText. On load the progress bar is set to 1 of 1 with animation on, so it
 * shows a full animated bar rather than measured progress.
 */
namespace SubscriptionUI.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using BELVIVEL.Common;
    using BELVIVEL.Controls;
    using SubscriptionUI.ClassObjects;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    using SubscriptionUI.Properties;

    /// <summary>
    /// Interaction logic for ConnectDialog.xaml
    /// </summary>
    public partial class ConnectDialog : FramelessWindow
    {
        public ConnectDialog()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        public void setText(String text)
        {
            Status.Text = text;
        }
        public string ProductName
        {
            get { return Config.ProductName; }
        }
        private void FramelessWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StatusBar.Maximum = 1;
            StatusBar.Value = 1;
            StatusBar.AnimationEnabled = true;
        }
    }
}
