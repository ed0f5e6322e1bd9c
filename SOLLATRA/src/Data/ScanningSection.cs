/*
 * Describes one selectable section of a scan for display: its check state, name, description,
 * progress text, task state, result summary, foreground and icon path, plus the task that performs
 * it. Every property except Task stores its value and raises PropertyChanged under its own name
 * without comparing against the old value. CheckChangedEvent is separate and is raised only when
 * OnCheckChanged is called, so setting IsChecked by itself does not raise it.
 */
using System.ComponentModel;

using SOLLATRA.ViewModel;

namespace SOLLATRA.Data
{
  public class ScanningSection : INotifyPropertyChanged
  {
    #region Implement INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    private bool _isChecked;
    public bool IsChecked
    {
      get
      {
        return _isChecked;
      }
      set
      {
        _isChecked = value;
        OnPropertyChanged("IsChecked");
      }
    }

    private string _sectionName;
    public string SectionName
    {
      get
      {
        return _sectionName;
      }
      set
      {
        _sectionName = value;
        OnPropertyChanged("SectionName");
      }
    }

    private string _sectionDescription;
    public string SectionDescription
    {
      get
      {
        return _sectionDescription;
      }
      set
      {
        _sectionDescription = value;
        OnPropertyChanged("SectionDescription");
      }
    }

    private string _sectionProgressDescription;
    public string SectionProgressDescription
    {
      get
      {
        return _sectionProgressDescription;
      }
      set
      {
        _sectionProgressDescription = value;
        OnPropertyChanged("SectionProgressDescription");
      }
    }

    private UserTaskState _state;
    public UserTaskState State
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

    private string _scanResultSummary;
    public string ScanResultSummary
    {
      get
      {
        return _scanResultSummary;
      }
      set
      {
        _scanResultSummary = value;
        OnPropertyChanged("ScanResultSummary");
      }
    }

    private string _foreground;
    public string Foreground
    {
      get
      {
        return _foreground;
      }
      set
      {
        _foreground = value;
        OnPropertyChanged("Foreground");
      }
    }

    private string _iconPath;
    public string IconPath
    {
      get
      {
        return _iconPath;
      }
      set
      {
        _iconPath = value;
        OnPropertyChanged("IconPath");
      }
    }

    /// <summary>
    /// Assigning the task raises no PropertyChanged.
    /// </summary>
    public SOLLATRA.ViewModel.IUserTask Task { get; set; }

    public event HandledEventHandler CheckChangedEvent;
    /// <summary>
    /// Passes null event args, so handlers cannot set Handled and must not read the args.
    /// </summary>
    public void OnCheckChanged()
    {
      if (CheckChangedEvent != null)
        CheckChangedEvent(this, null);
    }
  }
}
