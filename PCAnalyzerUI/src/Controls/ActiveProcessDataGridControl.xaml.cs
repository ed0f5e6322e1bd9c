/*
 * Wraps a DataGrid of SessionItem rows and turns its raw grid events into the control's own
 * bubbling routed events and callbacks. Selection changes set SelectedItem before SelectionChanged
 * is raised, so handlers can read the new item. Thumb drags and scroll ends become ScrollStart and
 * ScrollEnd. Clicking a column header passes the header text and direction to
 * SortSelectionChanged, and SortGrid lets the owner apply a sort from outside. Row detail toggles
 * open or close the details of the row that holds the button.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;

using BELVIVEL.Common;
using ProcessDBDataLayer.DatabaseSQLite;
using PCAnalyzerUI.Classes;

namespace PCAnalyzerUI.Controls
{
    public partial class ActiveProcessDataGridControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered under the name GridDataSource rather than the field's name. With an empty
        /// PropertyMetadata the value is null until a collection is assigned.
        /// </summary>
        public static DependencyProperty DataSourceProperty = DependencyProperty.Register
            ("GridDataSource", typeof(ObservableCollection<SessionItem>), typeof(ActiveProcessDataGridControl), new PropertyMetadata());

        public ObservableCollection<SessionItem> GridDataSource
        {
            get { return (ObservableCollection<SessionItem>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Bubbles up the element tree, so an ancestor can handle it without holding a reference to
        /// this control. The SelectionChanged wrapper below attaches handlers to it.
        /// </summary>
        public static readonly RoutedEvent DataGridSelectionChangedEvent = EventManager.RegisterRoutedEvent("DataGridSelectionChangedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActiveProcessDataGridControl));
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(DataGridSelectionChangedEvent, value); }
            remove { RemoveHandler(DataGridSelectionChangedEvent, value); }
        }

        /// <summary>
        /// Raised on every thumb-track step of a drag, so listeners may get it many times before a
        /// single ScrollEnd.
        /// </summary>
        public static readonly RoutedEvent DataGridScrollStartEvent = EventManager.RegisterRoutedEvent("DataGridScrollStartEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActiveProcessDataGridControl));
        public event RoutedEventHandler ScrollStart
        {
            add { AddHandler(DataGridScrollStartEvent, value); }
            remove { RemoveHandler(DataGridScrollStartEvent, value); }
        }

        public static readonly RoutedEvent DataGridScrollEndEvent = EventManager.RegisterRoutedEvent("DataGridScrollEndEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActiveProcessDataGridControl));
        public event RoutedEventHandler ScrollEnd
        {
            add { AddHandler(DataGridScrollEndEvent, value); }
            remove { RemoveHandler(DataGridScrollEndEvent, value); }
        }

        public static readonly RoutedEvent GridSortedEvent = EventManager.RegisterRoutedEvent("GridSortedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActiveProcessDataGridControl));

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. Nothing happens when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string i_strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }

        #endregion

        #region Inner Oject Subscription

        public ActiveProcessDataGridControl()
        {
            InitializeComponent();
        }

        void RaiseDataGridSelectionChangedEvent()
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(ActiveProcessDataGridControl.DataGridSelectionChangedEvent);
            RaiseEvent(eventArgs);
        }

        void RaiseDataGridScrollStartEvent()
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(ActiveProcessDataGridControl.DataGridScrollStartEvent);
            RaiseEvent(eventArgs);
        }

        void RaiseDataGridScrollEndEvent()
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(ActiveProcessDataGridControl.DataGridScrollEndEvent);
            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Picks the item to publish: the first newly added item, or the grid's first row when the
        /// change only removed items and rows remain. Example: clearing the selection on a
        /// three-row grid sets SelectedItem to row 0. When nothing was added and the grid is empty,
        /// SelectedItem keeps its old value. The routed event is raised in every case, after
        /// SelectedItem is set.
        /// </summary>
        private void DataGridMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The as cast yields null if the added item is not a SessionItem.
                SelectedItem = e.AddedItems[0] as SessionItem;
            }
            else
            {
                if (e.RemovedItems.Count > 0 && DataGridMain.Items.Count > 0)
                {
                    SelectedItem = DataGridMain.Items[0] as SessionItem;
                }
            }

            RaiseDataGridSelectionChangedEvent();
        }

        /// <summary>
        /// Plain backing field with no change notification. It is written by the selection handler
        /// and by the public setter.
        /// </summary>
        private SessionItem m_SelectedItem = null;
        public SessionItem SelectedItem
        {
            get { return m_SelectedItem; }
            set { m_SelectedItem = value; }
        }

        /// <summary>
        /// Walks up the visual tree from the element that raised the event until it reaches a
        /// DataGridRow, then shows that row's details. The exact type check means a class derived
        /// from DataGridRow would not stop the walk. If no row is found, the loop ends at the root
        /// and no details change.
        /// </summary>
        private void ExpanderActiveProcessDataGridDetails_Checked(object sender, RoutedEventArgs e)
        {
            DependencyObject depPos = e.OriginalSource as DependencyObject;
            while (depPos != null)
            {
                if (depPos.GetType() == typeof(DataGridRow))
                {
                    DataGridRow dataGridRow = depPos as DataGridRow;
                    dataGridRow.DetailsVisibility = Visibility.Visible;
                    break;
                }
                depPos = VisualTreeHelper.GetParent(depPos);
            }

            // The original source is expected to be the toggle button itself. Its checked state is
            // set to match the details just shown.
            ToggleButton toggleButton = e.OriginalSource as ToggleButton;
            toggleButton.IsChecked = true;
        }

        /// <summary>
        /// Mirror of the Checked handler: it finds the enclosing DataGridRow, collapses its
        /// details, then leaves the button unchecked.
        /// </summary>
        private void ExpanderActiveProcessDataGridDetails_Unchecked(object sender, RoutedEventArgs e)
        {
            DependencyObject depPos = e.OriginalSource as DependencyObject;
            while (depPos != null)
            {
                if (depPos.GetType() == typeof(DataGridRow))
                {
                    DataGridRow dataGridRow = depPos as DataGridRow;
                    dataGridRow.DetailsVisibility = Visibility.Collapsed;
                    break;
                }
                depPos = VisualTreeHelper.GetParent(depPos);
            }

            ToggleButton toggleButton = e.OriginalSource as ToggleButton;
            toggleButton.IsChecked = false;
        }

#region Process Grid Scroll Handler

        /// <summary>
        /// Only two scroll types produce events: ThumbTrack while the thumb is dragged, and
        /// EndScroll when scrolling stops. Line and page steps raise nothing.
        /// </summary>
        private void DataGridMain_Scroll(object sender, ScrollEventArgs e)
        {
            if( e.ScrollEventType == ScrollEventType.ThumbTrack )
            {
                RaiseDataGridScrollStartEvent();
            }
            else if( e.ScrollEventType == ScrollEventType.EndScroll )
            {
                RaiseDataGridScrollEndEvent();
            }
        }

        #endregion

        #region Control Accessors
        /// <summary>
        /// Replaces any existing sort with a single description on the named property, then
        /// refreshes the default view of the grid's ItemsSource. Nothing happens on an empty grid,
        /// and an exception from the view is caught here rather than passed to the caller. Example:
        /// passing a property name with ListSortDirection.Descending orders rows by that property,
        /// highest first.
        /// </summary>
        public void SortGrid(string sSortDescription, System.ComponentModel.ListSortDirection lsd)
        {
            if(DataGridMain.HasItems == true)
            {
                try
                {
                    ICollectionView cv = System.Windows.Data.CollectionViewSource.GetDefaultView(DataGridMain.ItemsSource);
                    cv.SortDescriptions.Clear();
                    cv.SortDescriptions.Add(new System.ComponentModel.SortDescription(sSortDescription, lsd));
                    cv.Refresh();
                }
                catch (Exception exp)
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// When sorting is done this event is used to update the tree so that the process tree follows the sort as well
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridMain_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Only acts when SortSelectionChanged has a subscriber. Otherwise the grid sorts the
            // column itself.
            if( SortSelectionChanged != null )
            {
                // Passes the header text and the column's sort direction as it stands when the
                // event fires. A null direction, as on a column not yet sorted, is sent as
                // Ascending.
                SortSelectionChanged(this, new SortSelectionChangedEventArgs(e.Column.Header.ToString(), e.Column.SortDirection ?? ListSortDirection.Ascending));

                // For the CPU, MEM and DIO headers, marking the event handled stops the grid's
                // built-in sort, leaving the ordering to the subscriber. Other columns are still
                // sorted by the grid.
                if((e.Column.Header.ToString() == "CPU")
                    || (e.Column.Header.ToString() == "MEM")
                    || (e.Column.Header.ToString() == "DIO"))
                {
                    //stop everything
                    e.Handled = true;
                }
            }
        }

        // This function was created so the program will have access to all of the holder clasee
        // variables of this class rather than just having each variable exposed publicly
        public DataGrid ProcessGrid
        {
            get { return DataGridMain; }
        }

        public delegate void SortSelectionChangedEventHandler(object sender, SortSelectionChangedEventArgs e);
        /// <summary>
        /// Raised from the Sorting handler with the clicked header's text and direction.
        /// </summary>
        public event SortSelectionChangedEventHandler SortSelectionChanged;

        #endregion
    }
}
