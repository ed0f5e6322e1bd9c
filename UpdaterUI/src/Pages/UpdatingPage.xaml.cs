/*
 * Only loads this page's XAML content; the page has no code of its own.
 */
using System.Windows.Controls;

namespace UpdaterUI.Pages
{
    /// <summary>
    /// UpdatingPage
    /// </summary>
    public partial class UpdatingPage : Page
    {
        public UpdatingPage()
        {
            InitializeComponent();
        }
    }
}
