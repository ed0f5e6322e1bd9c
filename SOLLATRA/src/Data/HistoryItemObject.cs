/*
 * Represents one line of text in the history list; it reads its expanded state from its group and
 * counts as expanded when it has no group.
 */
using System.ComponentModel;

namespace SOLLATRA.Data
{
  internal class HistoryItemObject : IHistoryItem, INotifyPropertyChanged
  {
    #region Implement INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    public HistoryGroupItemObject Parent
    {
      get;
      set;
    }
    public string HistoryInfo
    {
      get;
      private set;
    }

    /// <summary>
    /// Unlike HistoryInfo, the header flag can be changed after construction.
    /// </summary>
    private bool _isGroupHeader = false;
    public bool IsGroupHeader
    {
      get { return _isGroupHeader; }
      set { _isGroupHeader = value; }
    }

    public bool IsExpanded
    {
      get { return (Parent == null ? true : Parent.IsExpanded); }
    }

    public HistoryItemObject(string info, HistoryGroupItemObject parent, bool isGroupHeader)
    {
      HistoryInfo = info;
      Parent = parent;
      _isGroupHeader = isGroupHeader;
    }
    /// <summary>
    /// Parent stays null here until the owning group's Add assigns it.
    /// </summary>
    public HistoryItemObject(string info)
    {
      HistoryInfo = info;
      _isGroupHeader = false;
    }
  }
}
