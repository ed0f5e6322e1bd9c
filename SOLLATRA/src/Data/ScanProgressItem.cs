/*
 * Tracks the progress of one scan target for display: its name, whether it is a group, its path,
 * its task state and the bytes and files scanned so far. Only State, ScanSize and ScanCount raise
 * PropertyChanged, so a view bound to TargetName, IsGroup or Path is not told when those change.
 */
using System;
using System.ComponentModel;

namespace SOLLATRA.Data
{
  /// <summary>
  /// view model for scan target progress
  /// </summary>
  internal class ScanProgressItem : INotifyPropertyChanged
  {
    private string _targetName;
    public string TargetName
    {
      get
      {
        return _targetName;
      }
      set
      {
        _targetName = value;
      }
    }

    private bool _isGroup;
    public bool IsGroup
    {
      get
      {
        return _isGroup;
      }
      set
      {
        _isGroup = value;
      }
    }

    private SOLLATRA.ViewModel.UserTaskState _state;
    public SOLLATRA.ViewModel.UserTaskState State
    {
      get
      {
        return _state;
      }
      set
      {
        _state = value;
        OnPropertyChanged("State");
      }
    }

    // file size scanned so far
    private Int64 _scanSize;
    public Int64 ScanSize
    {
      get
      {
        return _scanSize;
      }
      set
      {
        _scanSize = value;
        // Raised on every assignment, so setting the running total after each file gives one
        // notification per file.
        OnPropertyChanged("ScanSize");
      }
    }

    // number of files scanned so far
    private Int32 _scanCount;
    public Int32 ScanCount
    {
      get
      {
        return _scanCount;
      }
      set
      {
        _scanCount = value;
        OnPropertyChanged("ScanCount");
      }
    }

    private string _path;
    public string Path
    {
      get
      {
        return _path;
      }
      set
      {
        _path = value;
      }
    }

    #region Implement INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    /// <summary>
    /// A public field rather than a property, so assigning it raises no notification.
    /// </summary>
    public ScanTarget Target;
  }
}
