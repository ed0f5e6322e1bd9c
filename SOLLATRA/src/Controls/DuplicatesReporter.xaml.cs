/*
 * Shows the duplicate scan results and deletes what the user selects. Filter combo boxes map their
 * selected item's Tag to a size threshold or a FilterType, and push it onto the duplicate list
 * control. Deleting first checks the ExpiredMessage command. It then gathers the selected files
 * and selected whole groups from the view model's DFCollection, asks for confirmation in
 * DeleteConfirmDialog, and passes both lists to the view model. When anything was selected, it
 * recomputes the category list, refreshes the list and raises DeleteFiles so the host page can
 * rebind its category views. A double-click on a row opens that file's location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
 
using static BELVIVEL.Common.Commands;
using BELVIVEL.Controls;
using SOLLATRA.Data;
using SOLLATRA.ViewModel;
 
namespace SOLLATRA.Controls
{
  /// <summary>
  /// Interaction logic for DupFinderReporter.xaml
  /// </summary>
  public partial class DuplicatesReporter
  {
    public delegate void DeleteFilesHandler(object sender, RoutedEventArgs e);
    /// <summary>
    /// Raised only after a delete that had at least one selected file or group; DupFinderResult
    /// subscribes to it.
    /// </summary>
    public event DeleteFilesHandler DeleteFiles;

    private readonly DuplicatesFinderViewModel _vm;

    public DuplicatesReporter()
    {
      _vm = DuplicatesFinderViewModel.DuplicatesVM;
      InitializeComponent();
      // 0 is also the value used whenever the size filter is switched off.
      _dupFileList.FilterSize = 0;
    }

    private int GetFilterSize()
    {
      // With no selection this returns 0. Otherwise the Tag text is parsed, so a tag such as "10"
      // gives 10, and Convert.ToInt32 throws on text that is not numeric.
      var item = cmbFilterSize.SelectedItem as ListBoxItem;
      if (item == null)
      {
        return 0;
      }

      return Convert.ToInt32(item.Tag.ToString());
    }

    private DuplicatesFinderViewModel.FilterType GetFilterFileType()
    {
      var item = cmbFilterFileType.SelectedItem as ComboBoxItem;
      if (item == null)
      {
        return DuplicatesFinderViewModel.FilterType.LargeFiles;
      }

      var filterType = DuplicatesFinderViewModel.FilterType.LargeFiles;
      var tag = item.Tag.ToString();
      // Tags that match no case, and an empty selection, both fall back to LargeFiles.
      switch (tag)
      {
        case "Large Files":
          filterType = DuplicatesFinderViewModel.FilterType.LargeFiles;
          break;
        case "Music":
          filterType = DuplicatesFinderViewModel.FilterType.Music;
          break;
        case "Images":
          filterType = DuplicatesFinderViewModel.FilterType.Images;
          break;
        case "Video":
          filterType = DuplicatesFinderViewModel.FilterType.Video;
          break;
        case "Apps":
          filterType = DuplicatesFinderViewModel.FilterType.Apps;
          break;
        case "Documents":
          filterType = DuplicatesFinderViewModel.FilterType.Documents;
          break;
      }

      return filterType;
    }

    private void OnOpenTargetFolder(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Acts only on a double-click made with the left button held down.
      if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && e.ClickCount == 2)
      {
        var file = _dupFileList.SelectedItem as FileObject;
        if (file != null)
        {
          SOLLATRA.Utilities.SOLLATRAUtilities.OpenFileByExplorer(file.FullPath);
        }
      }
    }

    private List<FileObject> GetSelectedFiles()
    {
      var files = new List<FileObject>();

      // Only group-header rows are searched, and members are read through their DupGroupObject.
      foreach (var item in _vm.DFCollection.Where(item => item.IsGroupHeader))
      {
        var dupGroup = item as DupGroupObject;
        if (dupGroup != null)
        {
          // IsSelected is nullable, and a null is treated as not selected, so only members
          // explicitly checked are collected.
          foreach (var subItem in dupGroup.Where(subItem => subItem.IsSelected ?? false))
          {
            try
            {
              files.Add(subItem);
            }
            catch (Exception)
            {
            }
          }
        }
      }

      return files;
    }

    private List<DupGroupObject> GetSelectedGroups()
    {
      var groups = new List<DupGroupObject>();

      foreach (var item in _vm.DFCollection.Where(item => item.IsGroupHeader))
      {
        var dupGroup = item as DupGroupObject;
        if (dupGroup != null)
        {
          // This checks the group's own tri-state flag; a null counts as unselected, just like
          // members.
          if (dupGroup.IsSelected ?? false)
          {
            groups.Add(dupGroup);
          }
        }
      }

      return groups;
    }

    private void OnDeleteSelectedFiles(object sender, RoutedEventArgs e)
    {
      // If the ExpiredMessage command can run, it is shown and nothing is deleted.
      if (ExpiredMessage.CanExecute(null, this))
      {
        ExpiredMessage.Execute(null, this);
        return;
      }

      var list = GetSelectedFiles();
      var groups = GetSelectedGroups();

      // The dialog is given only the individual file list as its data, not the selected groups.
      var dlg = new Controls.DeleteConfirmDialog
      {
        Owner = Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner,
        DataContext = list
      };

      var isDialogOpen = dlg.ShowDialog();
      // A false dialog result cancels the delete.
      if (isDialogOpen == false)
      {
        return;
      }

      var bFileDeleted = false;
      // For example, with 0 files and 0 groups selected, the view model's DeleteFiles still runs
      // but nothing is refreshed and no event is raised.
      if (list.Count() > 0 || groups.Count() > 0)
      {
        bFileDeleted = true;
      }

      // Whether files are shredded comes from the shared settings view model.
      _vm.DeleteFiles(groups, list, SettingsVM.VM.ShredDeleteFiles);

      if (bFileDeleted)
      {
        // The category list is rebuilt before DeleteFiles is raised, so subscribers that rebind to
        // CategoryList get the updated one.
        _vm.CategoryList = _vm.GetCategoryList();
        _dupFileList.Refresh();

        if (DeleteFiles != null)
        {
          DeleteFiles(sender, e);
        }
      }
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Keeps rtGeometry's rectangle matched to the list's current rendered width and height.
      rtGeometry.Rect = new Rect(0, 0, _dupFileList.ActualWidth, _dupFileList.ActualHeight);
    }

    private void OnFilterFileTypeChanged(object sender, SelectionChangedEventArgs e)
    {
      // Guards against this event firing before _dupFileList is assigned, such as while XAML is
      // still loading.
      if (_dupFileList != null)
      {
        _dupFileList.ResultFilterType = GetFilterFileType();
      }
    }

    private void OnFilterSizeChanged(object sender, SelectionChangedEventArgs e)
    {
      // An unchecked or indeterminate checkbox gives 0. A checked one uses the selected size, so
      // changing the size only takes effect while the filter is enabled.
      _dupFileList.FilterSize = (chkEnableFilterSize.IsChecked == true ? GetFilterSize() : 0);
    }

    private void OnEnableFilterSize(object sender, RoutedEventArgs e)
    {
      _dupFileList.FilterSize = (chkEnableFilterSize.IsChecked == true ? GetFilterSize() : 0);
    }
  }
}
