/*
 * Only loads this page's XAML content; the page has no code of its own.
 */
using System.Windows.Controls;

namespace UpdaterUI.Pages
{
    /// <summary>
    /// UpToDatePage
    /// </summary>
    public partial class UpToDatePage : Page
    {
        public UpToDatePage()
        {
            InitializeComponent();
        }
    }
}
