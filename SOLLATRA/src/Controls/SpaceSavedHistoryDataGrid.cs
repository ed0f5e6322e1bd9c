/*
 * DataGrid for space-saved history in which clicking an expand icon toggles that row's group item.
 * A preview left-button handler hit-tests the click point. If the hit is an Image tagged
 * "ExpandIcon", the handler walks up the visual tree to the enclosing DataGridRow and flips
 * IsExpanded on the row's HistoryGroupItemObject.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SOLLATRA.Data;
using System.Windows.Input;

namespace SOLLATRA.Controls
{
    class SpaceSavedHistoryDataGrid : DataGrid
    {
        public SpaceSavedHistoryDataGrid()
        {
            // The handler is subscribed to the preview event, so the icon click is seen before the
            // grid's normal mouse-down handling.
            this.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(SpaceSavedHistoryDataGrid_PreviewMouseLeftButtonDown);
        }

        void SpaceSavedHistoryDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var hittedElement = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (hittedElement == null)
            {
                return;
            }
            var hittedVisual = hittedElement.VisualHit;
            GridElementType gridElementType = GridElementType.Unknown;
            // Only an Image whose Tag is the string "ExpandIcon" counts. Any other hit leaves the
            // type Unknown, and nothing is done here.
            if ((hittedVisual is System.Windows.Controls.Image) && (string)((FrameworkElement)hittedVisual).Tag == "ExpandIcon")
            {
                gridElementType = GridElementType.ExpandIcon;
            }

            if (gridElementType != GridElementType.Unknown)
            {
                DataGridRow dataGridRow = null;
                // Parents are walked until a DataGridRow is found. Reaching the root without one
                // leaves dataGridRow null, and nothing changes.
                while (hittedVisual != null)
                {
                    if (hittedVisual is DataGridRow)
                    {
                        dataGridRow = hittedVisual as DataGridRow;
                        break;
                    }
                    hittedVisual = VisualTreeHelper.GetParent(hittedVisual);
                }
                if (dataGridRow != null)
                {
                    if (gridElementType == GridElementType.ExpandIcon)
                    {
                        // Rows whose item is not a HistoryGroupItemObject are left alone. The
                        // event is not marked handled, so the click still reaches the grid.
                        var item = dataGridRow.Item as HistoryGroupItemObject;
                        if (item != null)
                        {
                            item.IsExpanded = !item.IsExpanded;
                        }
                    }
                }
            }
        }
    }
}
