/*
 * Keeps a flat, bindable list of space-saving history for display, where each history record
 * becomes a group header item followed, while expanded, by one text line per nonzero size
 * category. The constructor loads the records from the database helper, builds a StringGroupObject
 * for each through ConstructHistoryGroup, turns it into header and line objects in
 * Add(StringGroupObject), and sums the saved bytes. Expanding or collapsing a header calls back
 * into ExpandGroup, which inserts its lines right after the header or removes them, raising Count,
 * indexer and collection-changed events. AddHistoryItem swaps the most recently added group for a
 * new one and then signals a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using SOLLATRA.Diagnose;
using SOLLATRA.Utilities;

namespace SOLLATRA.Data
{
  internal class HistoryCollection : Collection<IHistoryItem>, System.Collections.Specialized.INotifyCollectionChanged, INotifyPropertyChanged
  {
    #region Implement INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    #region Implementation of INotifyCollectionChanged
    public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

    protected virtual void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if (CollectionChanged != null)
        CollectionChanged(this, e);
    }

    /// <summary>
    /// Builds a single-item Add or Remove notification; the index must be the item's position at
    /// the moment of the change, as Insert and Remove pass it.
    /// </summary>
    private void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction action, object item, int index)
    {
      OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(action, item, index));
    }

    private void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction action, object item, int index, int oldIndex)
    {
      OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
    }

    /// <summary>
    /// The event-args constructor for this shape takes the new item before the old one, hence the
    /// reversed argument order.
    /// </summary>
    private void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
    {
      OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
    }

    private void OnCollectionReset()
    {
      OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
    }
    #endregion

    /// <summary>
    /// Unlike the base Add, which raises nothing here because InsertItem is not overridden, this
    /// raises the Count and indexer property notifications and an Add event at the position the
    /// item now occupies.
    /// </summary>
    protected void Insert(int index, IHistoryItem item)
    {
      this.InsertItem(index, item);

      OnPropertyChanged("Count");
      OnPropertyChanged("Item[]");
      OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction.Add, item, index);
    }

    /// <summary>
    /// Looks up the position before removing because the Remove event needs that index; an item not
    /// in the list is ignored and no event is raised.
    /// </summary>
    protected void Remove(IHistoryItem item)
    {
      int index = this.IndexOf(item);
      if (index >= 0)
      {
        this.RemoveItem(index);

        OnPropertyChanged("Count");
        OnPropertyChanged("Item[]");
        OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, item, index);
      }
    }

    /// <summary>
    /// Converts one text group into a header item plus one line item per string. The header and, if
    /// the source group is expanded, its lines are appended with the base Add, which raises no
    /// events, so AddHistoryItem follows up with a reset. Returns null for a null group, which is
    /// what ConstructHistoryGroup gives for a record with nothing saved.
    /// </summary>
    public IHistoryItem Add(StringGroupObject historyGroup)
    {
      if (historyGroup == null)
        return null;

      HistoryGroupItemObject hGroup = new HistoryGroupItemObject(historyGroup.Header, this);
      this.Add(hGroup);

      HistoryItemObject hObj;
      foreach(string s in historyGroup)
      {
        hObj = new HistoryItemObject(s);
        hGroup.Add(hObj);
      }

      if (historyGroup.IsExpanded)
      {
        foreach(HistoryItemObject h in hGroup)
          this.Add(h);
      }

      return hGroup;
    }

    /// <summary>
    /// Expanding places the group's lines at consecutive positions after the header: with the
    /// header at index 3 and two lines, they land at 4 and 5. Nothing happens if the header is not
    /// in the list. Collapsing removes each line wherever it sits and skips any that are absent.
    /// </summary>
    public void ExpandGroup(HistoryGroupItemObject groupObj, bool isExpand)
    {
      if (isExpand == true)
      {
        int index = this.IndexOf(groupObj);
        if (index >= 0)
        {
          foreach (HistoryItemObject itemObj in groupObj)
          {
            ++index;
            Insert(index, itemObj);
          }
        }
      }
      else
      {
        foreach (HistoryItemObject itemObj in groupObj)
          Remove(itemObj);
      }
    }

    private Int64 _spaceSaved = 0;
    /// <summary>
    /// Holds the group most recently returned by Add inside AddHistoryItem, or null; the
    /// constructor's loading does not set it.
    /// </summary>
    private IHistoryItem _currentHistory = null;
    public Int64 GetSpaceSaved()
    {
      return _spaceSaved;
    }
    /// <summary>
    /// Removes the previous current group's lines and then its header, adds the group for the new
    /// record and raises Reset, since these adds emit no events of their own. If the new record
    /// saved nothing, no group is added and the current group becomes null.
    /// </summary>
    public void AddHistoryItem(DBHistoryItem item)
    {
      StringGroupObject hGroup = ConstructHistoryGroup(item);

      if (_currentHistory != null && _currentHistory is HistoryGroupItemObject)
      {
        foreach (HistoryItemObject hItemObj in _currentHistory as HistoryGroupItemObject)
          Remove(hItemObj);
        Remove(_currentHistory);
      }
      
      _currentHistory = Add(hGroup);
      OnCollectionReset();
    }

    public HistoryCollection()
    {
      Init();
    }

    /// <summary>
    /// When the connection cannot be opened the collection stays empty and the saved total stays 0.
    /// The four sizes of every loaded record are added to the total, including records that yield
    /// no group: sizes 100, 50, 0 and 25 add 175.
    /// </summary>
    private void Init()
    {
      if (!DSSDBHelper.Helper.OpenConnnection())
        return;

      List<DBHistoryItem> lst = new List<DBHistoryItem>();
      DSSDBHelper.Helper.LoadDB(lst);
      foreach (var entry in lst)
      {
        StringGroupObject hGroup = ConstructHistoryGroup(entry);
        this.Add(hGroup);
        _spaceSaved += (entry.LFSize + entry.DFSize + entry.JFSize + entry.WFSize);
      }
    }

    /// <summary>
    /// Returns null when the record reports no space saved. Otherwise the header is the record's
    /// timestamp as text, and lines are added in the order large files, duplicates, junk files, web
    /// files, one for each size above zero, each built from its resource format string and a size
    /// description.
    /// </summary>
    private StringGroupObject ConstructHistoryGroup(DBHistoryItem item)
    {
      if (item.IsSpaceSaved() == false)
        return null;

      StringGroupObject hGroup = new StringGroupObject(item.historyTimestamp.ToString(), true);
      if (item.LFSize > 0)
      {
        // @FormatString
        string s = string.Format(SOLLATRA.Properties.Resources.IDS_OVERVIEW_LARGEFILE_HISTORY_DESC, 
          DiagnoseUtility.GetSizeDescription(item.LFSize, 2));
        hGroup.Add(s);
      }

      if (item.DFSize > 0)
      {
        // @FormatString
        string s = string.Format(SOLLATRA.Properties.Resources.IDS_OVERVIEW_DUPLICATES_HISTORY_DESC, 
          DiagnoseUtility.GetSizeDescription(item.DFSize, 2));
        hGroup.Add(s);
      }

      if (item.JFSize > 0)
      {
        // @FormatString
        string s = string.Format(SOLLATRA.Properties.Resources.IDS_OVERVIEW_JUNKFILE_HISTORY_DESC,
          DiagnoseUtility.GetSizeDescription(item.JFSize, 2));
        hGroup.Add(s);
      }

      if (item.WFSize > 0)
      {
        // @FormatString
        string s = string.Format(SOLLATRA.Properties.Resources.IDS_OVERVIEW_WEBFILE_HISTORY_DESC,
          DiagnoseUtility.GetSizeDescription(item.WFSize, 2));
        hGroup.Add(s);
      }

      return hGroup;
    }
  };
}
