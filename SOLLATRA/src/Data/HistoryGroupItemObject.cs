/*
 * Represents one history group as both the header entry in the flat HistoryCollection and the
 * owner of its line items. Adding a line through Add sets the line's Parent so the line can report
 * its group's expanded state, and changing IsExpanded asks the parent collection to show or hide
 * the lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SOLLATRA.Data
{
  internal class HistoryGroupItemObject : Collection<HistoryItemObject>, IHistoryItem, INotifyPropertyChanged
  {
    #region Implement INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion IMPlement INotifyPropertyChanged

    string _historyInfo = null;
    HistoryCollection _parent;
    public string HistoryInfo
    {
      // A null name reads as an empty string.
      get { return _historyInfo != null ? _historyInfo : String.Empty; }
      set { _historyInfo = value; }
    }

    public bool IsGroupHeader
    {
      get { return true; }
    }

    public HistoryGroupItemObject(string historyGroupName, HistoryCollection parent)
    {
      _parent = parent;
      // Groups start expanded, so the first setting of IsExpanded that takes effect is a collapse.
      _isExpanded = true;
      _historyInfo = historyGroupName;
    }

    bool _isExpanded;
    public bool IsExpanded
    {
      get { return _isExpanded; }
      // Only a real change notifies and calls the parent collection, so assigning the same value
      // again does not insert or remove the lines a second time; the parent passed to the
      // constructor must be non-null for this call.
      set
      {
        if (value != _isExpanded)
        {
          _isExpanded = value;
          OnPropertyChanged("IsExpanded");
          _parent.ExpandGroup(this, _isExpanded);
        }
      }
    }

    public void Add(HistoryItemObject hItemObj)
    {
      hItemObj.Parent = this;
      base.Add(hItemObj);
    }

    public void Remove(HistoryItemObject hItemObj)
    {
      // The removed line keeps its Parent reference.
      base.Remove(hItemObj);
    }
  }
}
