/*
 * Only loads this page's XAML-defined content; the page adds no behavior of its own.
 */
using System.Windows.Controls;

namespace UpdaterUI.Pages
{
    /// <summary>
    /// UpdatesAvailablePage
    /// </summary>
    public partial class UpdatesAvailablePage : Page
    {
        public UpdatesAvailablePage()
        {
            InitializeComponent();
        }
    }
}
