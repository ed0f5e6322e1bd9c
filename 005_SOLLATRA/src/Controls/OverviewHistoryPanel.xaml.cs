using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;



using System.Windows.Controls.Primitives;
using System.ComponentModel;
using static BELVIVEL.Common.Commands;
using SOLLATRA.ViewModel;
using SOLLATRA.Data;


namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverviewHistoryPanel.xaml
    /// </summary>
    public partial class OverviewHistoryPanel : UserControl
    {

        /// <summary>
        /// Binds to the shared main view model; the grid shows the live history collection, so rows
        /// added to it appear without a rebind.
        /// </summary>
        public OverviewHistoryPanel()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = MainViewModel.MainVM;
                this.SpaceSavedHistory.ItemsSource = MainViewModel.MainVM.HistoryInfoCollection;
            }

        }

    }
}
