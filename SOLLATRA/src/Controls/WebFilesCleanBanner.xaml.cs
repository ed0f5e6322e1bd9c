/*
 * Banner holding the clean button for the web-files page. Outside the designer it is bound to the
 * static view model.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.Data;
using SOLLATRA.Properties;
using SOLLATRA.ViewModel;
using BELVIVEL.Common;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for WebFilesCleanBanner.xaml
    /// </summary>
    public partial class WebFilesCleanBanner : UserControl
    {
        WebFilesViewModel _vm;
        public WebFilesCleanBanner()
        {
            InitializeComponent();
            // In the designer, _vm stays null and no DataContext is set.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                _vm = WebFilesViewModel.WebFilesVM;
                this.DataContext = _vm;
            }

        }

        /// <summary>
        /// If the ExpiredMessage command can execute, it runs instead of cleaning. Otherwise the
        /// wizard bar switches to the finish layout before Clean is called.
        /// </summary>
        private void buttonClean_Click(object sender, RoutedEventArgs e)
        {
            if (Commands.ExpiredMessage.CanExecute(null, this))
            {
                Commands.ExpiredMessage.Execute(null, this);
            }
            else
            {
                MainControl.SollatraMainControl.SetWizardBar(BELVIVEL.Controls.BUTTONS.ALLBACK_NEXT_FINISH_CHECKMARK);
                _vm.Clean();
            }
            

        }
    }
}
