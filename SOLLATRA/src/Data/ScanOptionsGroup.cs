/*
 * Holds a bindable group of scan sections with a header and flags for header visibility, the
 * select-all control, selection and whether a scan can start. Each property setter stores the
 * value and raises PropertyChanged with the property's name, even when the value is unchanged.
 */
using System.ComponentModel;


namespace SOLLATRA.Data
{
  public class ScanOptionsGroup : INotifyPropertyChanged
  {
    /// <summary>
    /// Replacing the list raises no change notification.
    /// </summary>
    public System.Collections.IList ScanSections { get; set; }

    /// <summary>
    /// Writing this public field directly changes GroupHeader without any notification.
    /// </summary>
    public string _groupHeader;

    public string GroupHeader
    {
      get
      {
        return _groupHeader;
      }
      set
      {
        _groupHeader = value;
        OnPropertyChanged("GroupHeader");
      }
    }

    private bool _groupHeaderVisible;
    public bool GroupHeaderVisible
    {
      get
      {
        return _groupHeaderVisible;
      }
      set
      {
        _groupHeaderVisible = value;
        OnPropertyChanged("GroupHeaderVisible");
      }
    }

    /// <summary>
    /// The select-all control and scanning start enabled; the other flags start false.
    /// </summary>
    private bool _isSelectAllVisible = true;
    public bool IsSelectAllVisible
    {
      get
      {
        return _isSelectAllVisible;
      }
      set
      {
        _isSelectAllVisible = value;
        OnPropertyChanged("IsSelectAllVisible");
      }
    }

    private bool _isSelected;
    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        _isSelected = value;
        OnPropertyChanged("IsSelected");
      }
    }

    private bool _isReviewProblemsVisible;

    private bool _canScanNow = true;
    public bool CanScanNow
    {
      get
      {
        return _canScanNow;
      }
      set
      {
        _canScanNow = value;
        OnPropertyChanged("CanScanNow");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
