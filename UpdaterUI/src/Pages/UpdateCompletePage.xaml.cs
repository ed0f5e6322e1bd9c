/*
 * Only loads this page's XAML-defined content; the page adds no behavior of its own.
 */
using System.Windows.Controls;

namespace UpdaterUI.Pages
{
    /// <summary>
    /// UpdateCompletePage
    /// </summary>
    public partial class UpdateCompletePage : Page
    {
        public UpdateCompletePage()
        {
            InitializeComponent();
        }
    }
}
