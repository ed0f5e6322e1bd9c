/*
 * Only loads this page's XAML-defined content; the page adds no behavior of its own.
 */
using System.Windows.Controls;

namespace UpdaterUI.Pages
{
    /// <summary>
    /// SubscriptionExpiredPage
    /// </summary>
    public partial class SubscriptionExpiredPage : Page
    {
        public SubscriptionExpiredPage()
        {
            InitializeComponent();
        }
    }
}
