/*
 * Code-behind for a help menu whose popup is placed by a custom callback so that its right edge
 * lines up with the right edge of its target. Clicking a menu item closes the popup.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using BELVIVEL.Common;

namespace MainUI
{
    /// <summary>
    /// Interaction logic for HelpMenu.xaml
    /// </summary>
    public partial class HelpMenu : UserControl
    {
        public HelpMenu()
        {
            InitializeComponent();
            HelpPopup.Placement = PlacementMode.Custom;
            HelpPopup.CustomPopupPlacementCallback = OnCustomPopupPlacementCallback;
        }

        void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            HelpPopup.IsOpen = false;
            // Marking the event handled stops the routed click from bubbling further up the tree.
            e.Handled = true;
        }

        public CustomPopupPlacement[] OnCustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            // Example: with a target 120 wide and a popup 200 wide, x is -80, so the popup reaches
            // left from the target and its top lines up with the target's top. The offset argument
            // is ignored.
            return new CustomPopupPlacement[] { new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, 0), PopupPrimaryAxis.None) };
        }
    }
}
