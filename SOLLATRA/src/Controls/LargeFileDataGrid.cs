/*
 * Extends the data grid for large-file results so that it hides items below a byte threshold,
 * sorts by one column at a time, and reacts to clicks on tagged icons inside rows. Init installs
 * the filter on the default collection view of the current items source, and SetItemsSource
 * repeats that for each new source. Changing FilterSize refreshes that view, so a new threshold
 * applies at once. Column-header sorting is replaced by a toggle that keeps a single sort
 * description.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using SOLLATRA.ViewModel;
using System.Windows;
using System.Windows.Media;
using SOLLATRA.Utilities;
using SOLLATRA.Data;
using System.Windows.Shapes;

namespace SOLLATRA.Controls
{
	internal class LargeFileDataGrid : DataGrid
	{
		LargeFilesFinderViewModel _vm;
		/// <summary>
		/// _inited keeps Init from attaching the filter twice to the same view; SetItemsSource
		/// clears it so that a new source gets its own view and filter.
		/// </summary>
		bool _inited;
		ICollectionView _view;
		int _filterSize;
		public int FilterSize
		{
			get { return _filterSize; }
			set
			{
				_filterSize = value;
				if (_view != null)
					_view.Refresh();
			}
		}
		
		public LargeFileDataGrid()
		{
			_vm = LargeFilesFinderViewModel.LargeFilesVM;

			PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
			Sorting += OnSorting;
		}

		public void Init()
		{
			if (!_inited)
			{
				// GetDefaultView returns the view shared by every binding to this collection, so
				// the filter also affects other controls bound to the same collection.
				_view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.ItemsSource);
				_view.Filter = new Predicate<object>(Filter);
			}
			_inited = true;
		}

		public void SetDefaultSortColumn(string columnHeader, ListSortDirection sortDirection)
		{
			// This appends without clearing, so it becomes the primary sort only when no other
			// sort description is present.
			Items.SortDescriptions.Add(new SortDescription { PropertyName = columnHeader, Direction = sortDirection });
		}

		private void OnSorting(object sender, DataGridSortingEventArgs e)
		{
			// Marking the event handled stops the DataGrid's built-in sort, which leaves
			// PerformCustomSort's single description in force.
			e.Handled = true;
			PerformCustomSort(e.Column);
		}

		private void PerformCustomSort(DataGridColumn column)
		{
			// A column with no direction or a descending one becomes ascending; only an ascending
			// one flips to descending.
			ListSortDirection direction = (column.SortDirection != ListSortDirection.Ascending) ?
										ListSortDirection.Ascending : ListSortDirection.Descending;
			column.SortDirection = direction;

			string header = column.Header.ToString();


			Items.SortDescriptions.Clear();
			Items.SortDescriptions.Add(new SortDescription { PropertyName = column.SortMemberPath, Direction = direction});
			
		}

		private void OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Point mousePos = e.GetPosition(this);
			HitTestResult hitResult = VisualTreeHelper.HitTest(this, mousePos);

			if (hitResult == null)
			{
				return;
			}

			DependencyObject obj = hitResult.VisualHit;
			GridElementType gridType = GridElementType.Unknown;
			if (obj is Path)
			{
				if ((string)((Path)obj).Tag == "ExpandIcon")
				{
					gridType = GridElementType.ExpandIcon;
				}
			}
			else if (obj is System.Windows.Controls.Image)
			{
				if ((string)((System.Windows.Controls.Image)obj).Tag == "PreviewIcon")
				{
					gridType = GridElementType.PreviewIcon;
				}
			}

			if (gridType != GridElementType.Unknown)
			{
				DataGridRow row = null;
				// Walks up the visual parents from the clicked element until the containing row is
				// found, or stops at the root.
				while (obj != null)
				{
					if (obj is DataGridRow)
					{
						row = obj as DataGridRow;
						break;
					}

					obj = VisualTreeHelper.GetParent(obj);
				}

				if (row != null)
				{
					if (gridType == GridElementType.ExpandIcon)
					{
						DupGroupObject group = row.Item as DupGroupObject;
						if (group != null)
						{
							group.IsExpanded = !group.IsExpanded;
						}
					}
					else
					{
						FileObject file = row.Item as FileObject;
						if (file != null)
						{
							SOLLATRAUtilities.OpenFileByDefault(file.FullPath);
						}
					}
				}
			}
		}

		//After call this function, the filter will take effect.
		public void Refresh()
		{
			if (_view != null)
			{
				_view.Refresh();
			}
		}

		public bool Filter(object obj)
		{
		    IFileObject file = obj as IFileObject;
			if ( file== null)
				return false;
			// Example: with FilterSize 10,485,760, a 5 MB file is hidden and a 20 MB file is
			// shown. Items that are not IFileObject are always hidden.
			if ( file.Size >= FilterSize)
				return true;
			return false;
		}
		
		//Can be called outside of this class
		public void SetItemsSource(System.Collections.IEnumerable itemsSource)
		{
			_inited = false;
			ItemsSource = itemsSource;
			Init();
		}
	}
}
