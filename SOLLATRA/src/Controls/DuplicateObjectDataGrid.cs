/*
 * Data grid for duplicate search results that handles its own filtering, sorting and icon clicks.
 * SetItemsSource binds a collection, and Init installs Filter on that collection's default view.
 * Changing FilterSize or ResultFilterType refreshes the view, so Filter runs again for every row.
 * Filter keeps a group, or a file of a group, only when at least two of the group's files match
 * the file type and minimum size; LargeFiles mode checks size alone. Header clicks replace the
 * built-in sort with a single-column toggle, and clicks on tagged icons expand groups or open
 * files.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections;
using SOLLATRA.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Data;
using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Main DatagGrid for Duplicates Finder
    /// </summary>
    class DuplicateObjectDataGrid : DataGrid
    {
        /// <summary>
        /// VM property
        /// </summary>
        private DuplicatesFinderViewModel _vm;
        /// <summary>
        /// Constructor
        /// </summary>
        public DuplicateObjectDataGrid()
        {
            // Uses the same shared view model instance as the duplicate finder views.
            _vm = DuplicatesFinderViewModel.DuplicatesVM;
            // The preview event tunnels down before the grid handles the click itself, so icon
            // clicks are seen before row selection runs.
            PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
            Sorting += OnSorting;
        }
       
        /// <summary>
        /// Init 
        /// </summary>
        public void Init()
        {
            // The default view is shared per source collection, so the filter applies wherever
            // that collection's default view is displayed.
            _view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.ItemsSource);
            // The view calls Filter for each item whenever it refreshes.
            _view.Filter = Filter;
            if (!_inited)
                _inited = true;
        }

        /// <summary>
        /// Set Default SortColumn
        /// </summary>
        /// <param name="columnHeader">column header</param>
        /// <param name="sortDirection">sort direction</param>
        public void SetDefaultSortColumn(string columnHeader, ListSortDirection sortDirection)
        {
            // Adds to any existing sort descriptions instead of replacing them, so two calls sort
            // by both columns in call order.
            Items.SortDescriptions.Add(new SortDescription() { PropertyName = columnHeader, Direction = sortDirection });
        }

        /// <summary>
        /// on sorting
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DataGridSortingEventArgs</param>
        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops DataGrid's own sort, leaving the order to
            // PerformCustomSort alone.
            e.Handled = true;
            PerformCustomSort(e.Column);
        }

        /// <summary>
        /// Perform custom sort
        /// </summary>
        /// <param name="column"></param>
        private void PerformCustomSort(DataGridColumn column)
        {
            // An unsorted or descending column becomes ascending and an ascending one becomes
            // descending, so three clicks give ascending, descending, ascending.
            var newSortDirection = 
                (column.SortDirection == null || column.SortDirection == ListSortDirection.Descending) ? 
                ListSortDirection.Ascending : 
                ListSortDirection.Descending;

            column.SortDirection = newSortDirection;

            // Clearing first keeps only the clicked column's order and drops any default sort
            // added by SetDefaultSortColumn.
            Items.SortDescriptions.Clear();
            Items.SortDescriptions.Add(new SortDescription() { 
                PropertyName = column.SortMemberPath, 
                Direction = newSortDirection});
        }

        /// <summary>
        /// On preview mouse button down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            // Hit testing returns the innermost visual under the pointer, so the tag check sees
            // the icon element itself rather than its cell.
            HitTestResult result = VisualTreeHelper.HitTest(this, p);
            if (result == null)
                return;
            DependencyObject dp = result.VisualHit;
            // Only a Path tagged ExpandIcon or an Image tagged PreviewIcon triggers an action; any
            // other hit is left to normal grid handling.
            GridElementType edtype = GridElementType.Unknown;
            if (dp is Path)
            {
                if (((Path)dp).Tag != null && ((Path)dp).Tag.ToString() == "ExpandIcon")
                    edtype = GridElementType.ExpandIcon;
            }
            else if (dp is Image)
            {
                if (((Image)dp).Tag != null && ((Image)dp).Tag.ToString() == "PreviewIcon")
                    edtype = GridElementType.PreviewIcon;
            }
            
           
            if (edtype != GridElementType.Unknown)
            {
                DataGridRow row = null; 
                // Walks up the visual tree from the icon to the enclosing row; if it reaches the
                // root without one, row stays null and nothing happens.
                while(dp!= null)
                {
                    if (dp is DataGridRow)
                    {
                        row = dp as DataGridRow;
                        break;
                    }
                    dp = VisualTreeHelper.GetParent(dp);
                }

                if(row!= null)
                {
                    if (edtype == GridElementType.ExpandIcon)
                    {
                        DupGroupObject groupObj = row.Item as DupGroupObject;
                        if (groupObj != null)
                        {
                            // Toggles the group's expanded state; the event is not marked handled,
                            // so the grid still processes the click.
                            groupObj.IsExpanded = !groupObj.IsExpanded;
                            return;
                        }
                    }
                    else
                    {
                        // open file
                        FileObject fileObj = row.Item as FileObject;
                        if (fileObj != null)
                        {
                            // Opens the file with its default program; rows bound to anything
                            // other than a FileObject are ignored.
                            SOLLATRAUtilities.OpenFileByDefault(fileObj.FullPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public void Refresh()
        {
            // There is no view until Init has run, so the refresh is skipped.
            if (_view != null)
            {
                _view.Refresh();
            }
        }

        /// <summary>
        /// GetValid Count
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private int GetValidCount(DupGroupObject group)
        {
            // Counts matching files but stops at two, because callers only test count < 2. With
            // Music and FilterSize 100, type-1 files of 10, 500 and 800 bytes count 500 and 800
            // and reach 2.
            int count = 0;
            int type;
            foreach (var file in group)
            {
                type = FileExtensionUtility.Utility.GetFileType(file.FullPath);
                // Type codes 1 to 5 pair with Music, Video, Images, Apps and Documents; any other
                // filter type matches no file, so the count stays 0.
                if ((type == 1 && ResultFilterType == DuplicatesFinderViewModel.FilterType.Music)
                    || (type == 2 && ResultFilterType == DuplicatesFinderViewModel.FilterType.Video)
                    || (type == 3 && ResultFilterType == DuplicatesFinderViewModel.FilterType.Images)
                    || (type == 4 && ResultFilterType == DuplicatesFinderViewModel.FilterType.Apps)
                    || (type == 5 && ResultFilterType == DuplicatesFinderViewModel.FilterType.Documents))
                {
                    // The size limit is checked only for files whose type already matches.
                    if (file.Size >= FilterSize)
                        count++;
                    if (count >= 2)
                        break;
                }
            }
            return count;
        }

        /// <summary>
        /// filter
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Filter(object obj)
        {
            // Items that are not IFileObject are hidden.
            IFileObject item = obj as IFileObject;
            if (item == null)
                return false;
            // LargeFiles mode ignores type and grouping: with FilterSize 1024, an item of 2048 is
            // shown and one of 512 is hidden.
            if (ResultFilterType == DuplicatesFinderViewModel.FilterType.LargeFiles)
            {
                if (item.Size >= FilterSize)
                    return true;
                return false;
            }
            // A group row stays visible while it holds at least two qualifying duplicates.
            if (item is DupGroupObject)
            {
                int count = GetValidCount(item as DupGroupObject);
                if(count<2)
                    return false;
                return true;
            }
            else
            {
                
                FileObject file = item as FileObject;
                if (file == null)
                    return false;

                // A file row follows its parent group: it is shown whenever the group has two
                // qualifying files, even if this file does not match.
                var group = file.Parent;
                int count = GetValidCount(group);
                if(count<2)
                    return false;
                return true;
            }
        }



        /// <summary>
        /// SetItemsSource
        /// </summary>
        /// <param name="itemsSource"></param>
        public void SetItemsSource(IEnumerable itemsSource)
        {
            // Clearing the flag before rebinding makes Init treat the new source as fresh and
            // attach Filter to its view.
            this._inited = false;
            this.ItemsSource = itemsSource;
            this.Init();
        }

        /// <summary>
        /// Grid View
        /// </summary>
        private ICollectionView _view;
        /// <summary>
        /// filter size
        /// </summary>
        private int _filterSize;
        /// <summary>
        /// filter size 
        /// </summary>
        public int FilterSize
        {
            get { return _filterSize; }
            set
            {
                // Every assignment refreshes, even one that leaves the value unchanged, so Filter
                // runs again on all rows.
                _filterSize = value;
                if (_view != null)
                    _view.Refresh();
            }
        }

        /// <summary>
        /// filter type
        /// </summary>
        private DuplicatesFinderViewModel.FilterType _resultFilterType;
        /// <summary>
        /// filter type
        /// </summary>
        public DuplicatesFinderViewModel.FilterType ResultFilterType
        {
            get { return _resultFilterType; }
            set
            {
                // Unlike FilterSize, assigning the same value does not trigger a refresh.
                if (_resultFilterType != value)
                {
                    _resultFilterType = value;
                    if(_view!=null)
                        _view.Refresh();
                }
            }
        }

  

        /// <summary>
        /// Init Check
        /// </summary>
        private bool _inited;
    }
}
