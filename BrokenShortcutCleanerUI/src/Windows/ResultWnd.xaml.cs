/*
 * Shows the outcome of a scan and lets the user remove the broken shortcuts it found. The page is
 * driven by the shared ViewAdapter assigned after construction. The setter binds the adapter,
 * watches its PropertyChanged, locks selection when nothing was found and switches to a success
 * layout when the count is zero. Clicking remove either runs the expired-message command or sets
 * RemoveTargetFile, and the page then waits for IsFinished to turn true. A style selector bands
 * the list rows by level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using BELVIVEL.Common;
using BELVIVEL.Controls;
using BrokenShortcutCleanerUI.Properties;
using BrokenShortcutCleanerUI.Classes;

namespace BrokenShortcutCleanerUI.Windows
{
    /// <summary>
    /// Rows are shaded by Level: level 0 and level 1 get fixed greys, and level 2 rows alternate
    /// white and light grey, restarting after each level 1 row.
    /// </summary>
    public class ResultWndListViewItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Static, so every instance of this selector shares one counter; it counts the level 2
        /// rows since the last level 1 row.
        /// </summary>
        private static int _nIndex;

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = new Style();
            style.TargetType = typeof(System.Windows.Controls.ListViewItem);
            Setter backgroundSetter = new Setter();
            backgroundSetter.Property = System.Windows.Controls.ListViewItem.BackgroundProperty;

            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            ViewItem viewItem = item as ViewItem;

            switch (viewItem.Level)
            {
                case 0:
                    backgroundSetter.Value = new SolidColorBrush(Color.FromRgb(221, 221, 221));   
                    break;
                case 1:
                    backgroundSetter.Value = new SolidColorBrush(Color.FromRgb(238, 238, 238));
                    // Resetting here makes the first level 2 row under each level 1 row white,
                    // e.g. levels 1, 2, 2, 2 give 238, 255, 248, 255.
                    _nIndex = 0;
                    break;
                case 2:
                    if (_nIndex % 2 == 0)
                    {
                        backgroundSetter.Value = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    }
                    else
                    {
                        backgroundSetter.Value = new SolidColorBrush(Color.FromRgb(248, 248, 248));
                    }
                    // The counter advances on each call, so the banding follows the order in which
                    // containers are styled.
                    _nIndex++;
                    break;
                default:
                    backgroundSetter.Value = Brushes.White;
                    break;
            }

            style.Setters.Add(backgroundSetter);

            // Stretching lets row content fill the full width of the list.
            Setter horizontalContentAlignmentSetter = new Setter();
            horizontalContentAlignmentSetter.Property = System.Windows.Controls.ListViewItem.HorizontalContentAlignmentProperty;
            horizontalContentAlignmentSetter.Value = HorizontalAlignment.Stretch;

            style.Setters.Add(horizontalContentAlignmentSetter);

            return style;
        }
    }

    public partial class ResultWnd : Page
    {
        private ViewAdapter _viewModel;

        public ResultWnd()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each assignment adds another PropertyChanged subscription; ScanningWnd assigns it once,
        /// on a freshly built page.
        /// </summary>
        public ViewAdapter ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                _viewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnviewModelChanged); 
                this.DataContext = _viewModel;
                _viewModel.PercentForCleaner = Properties.Resources.IDS_NAN;
                // With no broken shortcuts found (zero or below), nothing can be selected, so the
                // select-all flag is cleared and the adapter and each item are locked.
                if (0 >= _viewModel.TotalBrokenShortcuts)
                {
                    _viewModel.AllBrokenShortcutItemsSelected = false;
                    _viewModel.ViewAdapterUnLocked = false;
                    foreach (var item in _viewModel.ViewModel)
                    {
                        item.ItemUnLocked = false;
                    }
                }

                switch (_viewModel.ViewType)
                {
                    case EnumViewType.eNormal:
                        textToolmodeDescription.Text = Properties.Resources.IDS_NORMALRESULT;
                        topSectionTitle.Text = Properties.Resources.IDS_NORMALSCAN;
                        break;

                    case EnumViewType.eAdvanced:
                        textToolmodeDescription.Text = Properties.Resources.IDS_ADVANCEDRESULT;
                        topSectionTitle.Text = Properties.Resources.IDS_ADVANCEDSCAN;
                        break;
                }
                // Info is the default; only an exact count of zero switches it to Success below.
                callOutTips.Severity = Severity.Info;

                if (0 == _viewModel.TotalBrokenShortcuts)
                {
                    callOutTips.Severity = Severity.Success;
                    tipsTextPanel.Visibility = Visibility.Collapsed;
                    tipsText2.Visibility = Visibility.Visible;
                    RemoveButtonPanel.Visibility = Visibility.Hidden;
                    // With nothing to remove, the wizard bar offers only help and back.
                    WizardBarInResultPage.Show = BUTTONS.wbHelp | BUTTONS.wbBack;
                }
            }
        }

        private void OnWizardButton(object sender, RoutedEventArgs e)
        {
            var button = e as WizardButtonEventArgs;

            switch (button.Button)
            {
                case BUTTONS.wbHelp:
                    const int HelpContent = 529;
                    IInputElement commandTarget = this;
                    Commands.Help.Execute(HelpContent, commandTarget);
                    break;

                case BUTTONS.wbCancel:
                // Back and cancel both run the Done command rather than navigating to the scanning
                // page.
                case BUTTONS.wbBack:
                    Commands.Done.Execute(null, this);
                    break;
            }
        }

        private void OnRemoveButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is RoundedButton button)
            {
                // When the expired-message command can run, it runs instead and no removal is
                // requested.
                if (Commands.ExpiredMessage.CanExecute(null, this))
                {
                    Commands.ExpiredMessage.Execute(null, this);
                }
                else
                {
                    removedRatePanel.Visibility = Visibility.Visible;
                    // Disabled and relabelled so it cannot be clicked again while removal is under
                    // way.
                    button.IsEnabled = false;
                    button.Content = (((Properties.Resources.IDS_REMOVING)));

                    // Nothing else here starts or awaits the removal; the page reacts only when
                    // the adapter raises IsFinished as true.
                    _viewModel.RemoveTargetFile = true;

                    WizardBarInResultPage.Show = BUTTONS.wbHelp | BUTTONS.wbBack;
                }
            }
        }

        /// <summary>
        /// Other property changes are ignored; both the name and the current value must match, so
        /// IsFinished turning false does nothing.
        /// </summary>
        private void OnviewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When the remove process is finished will show the message
            if((e.PropertyName == "IsFinished" ) && (_viewModel.IsFinished))
            {
                RemoveButtonPanel.Visibility = Visibility.Hidden;
                callOutTips.Severity = Severity.Success;
                topSectionErrPanel.Visibility = Visibility.Collapsed;
                topSectionSuccessPanel.Visibility = Visibility.Visible;
            }
        }

        private void OnClipBorderSizeChanged(object sender, EventArgs e)
        {
            rectangleView.Rect = new Rect(0, 0, ClipBorder.ActualWidth, ClipBorder.ActualHeight);
            // Kept 30 units shorter than the border that clips it.
            ResultView.Height = ClipBorder.ActualHeight - 30;
        }
    }
}
