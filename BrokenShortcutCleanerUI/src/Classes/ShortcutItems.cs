using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace BrokenShortcutCleanerUI.Classes
{
    public enum EnumViewType { eNormal, eAdvanced }

    public enum EnumDriveItemStatus { eWaiting, eScanning, eDone, eRemovingShortcut }

    public enum EnumBrokenShortcutItemStatus { eAvailable, eUnavailable }

    /// <summary>
    /// A group of drives (fixed, removable, network). Relays its drives' changes as
    /// "GroupItemCheckStatus", "DriveStatusChanged" and "UncheckedBrokenShortcutItem".
    /// </summary>
    public class GroupItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Drives are wired in the collection handler, so drives added after construction also
        /// relay their changes.
        /// </summary>
        public GroupItem()
        {
            Drives = new ObservableCollection<TargetDriveInfoEx>();
            Drives.CollectionChanged += new NotifyCollectionChangedEventHandler( OnDrivesChanged );
        }

        public string GroupHeader { get; set; }
        public string Description { get; set; }
        public EnumViewType GroupGrade { get; set; }
        public uint GroupID { get; set; }
        public ObservableCollection<TargetDriveInfoEx> Drives { get; private set; }

        /// <summary>
        /// Writes the state to every drive of the group; raises a change only when the value changes.
        /// </summary>
        public bool GroupItemCheckStatus
        {
            // Returns the last value written to the group, not one derived from its drives.
            get { return _bCheckStatus; }
            set
            {
                bool bChanged = ( _bCheckStatus != value );
                _bCheckStatus = value;

                // Every drive is written even when the group value is unchanged. Each drive that
                // actually changes raises IsChecked, which OnDriveChanged relays back as
                // GroupItemCheckStatus.
                foreach( TargetDriveInfoEx driveItem in Drives )
                    driveItem.IsChecked = value;

                if( bChanged )
                    OnPropertyChanged( "GroupItemCheckStatus" );
            }
        }

        void OnDrivesChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Only additions are handled; removals and resets carry no new items.
            if( null == e.NewItems )
                return;

            foreach( TargetDriveInfoEx driveItem in e.NewItems )
            {
                // The group's state is written before the handler is attached, so this first write
                // raises nothing on the group.
                driveItem.IsChecked = _bCheckStatus;
                driveItem.PropertyChanged += new PropertyChangedEventHandler( OnDriveChanged );
            }
        }

        void OnDriveChanged( object sender, PropertyChangedEventArgs e )
        {
            // Names are matched as strings and must stay equal to the ones the drive raises.
            if( "IsChecked" == e.PropertyName )
            {
                OnPropertyChanged( "GroupItemCheckStatus" );
                OnPropertyChanged( "DriveStatusChanged" );
            }
            else if( "BrokenShortItemExVec" == e.PropertyName )
                OnPropertyChanged( "DriveStatusChanged" );
            else if( "UncheckedBrokenShortcutItem" == e.PropertyName )
                OnPropertyChanged( "UncheckedBrokenShortcutItem" );
        }

        private bool _bCheckStatus;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( string strProperty )
        {
            if( null != PropertyChanged )
                PropertyChanged( this, new PropertyChangedEventArgs( strProperty ) );
        }
    }

    /// <summary>
    /// One drive (or any root folder) to scan, with the broken shortcuts found on it.
    /// </summary>
    public class TargetDriveInfoEx : INotifyPropertyChanged
    {
        public TargetDriveInfoEx( string rootPath, int driveTypeId, string label )
        {
            Name = rootPath;
            DriveTypeID = driveTypeId;
            VolumeLabel = label;
            BrokenShortItemExVec = new ObservableCollection<BrokenShortcutItemEx>();
            // Wired in the constructor, so every item added later gets a Status handler.
            BrokenShortItemExVec.CollectionChanged += new NotifyCollectionChangedEventHandler( OnBrokenShortcutsChanged );
        }

        /// <summary>The root folder, e.g. C:\.</summary>
        public string Name { get; set; }
        public string VolumeLabel { get; set; }
        /// <summary>The System.IO.DriveType value.</summary>
        public int DriveTypeID { get; set; }
        public ObservableCollection<BrokenShortcutItemEx> BrokenShortItemExVec { get; private set; }

        public bool IsChecked
        {
            get { return _bIsChecked; }
            set { if( _bIsChecked != value ) { _bIsChecked = value; OnPropertyChanged( "IsChecked" ); } }
        }

        public EnumDriveItemStatus Status
        {
            get { return _nStatus; }
            set { if( _nStatus != value ) { _nStatus = value; OnPropertyChanged( "Status" ); } }
        }

        public uint AllShortcuts
        {
            get { return _nAllShortcuts; }
            set { if( _nAllShortcuts != value ) { _nAllShortcuts = value; OnPropertyChanged( "AllShortcuts" ); } }
        }

        public uint BrokenShortcuts
        {
            get { return _nBrokenShortcuts; }
            // Setters raise only on a real change. BrokenShortcuts++ raises on every increment
            // because the value always changes.
            set { if( _nBrokenShortcuts != value ) { _nBrokenShortcuts = value; OnPropertyChanged( "BrokenShortcuts" ); } }
        }

        void OnBrokenShortcutsChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            if( null != e.NewItems )
            {
                foreach( BrokenShortcutItemEx item in e.NewItems )
                    item.PropertyChanged += new PropertyChangedEventHandler( OnBrokenShortcutItemChanged );
            }

            // Raised for every collection change, removals included, and relayed by GroupItem as
            // DriveStatusChanged.
            OnPropertyChanged( "BrokenShortItemExVec" );
        }

        void OnBrokenShortcutItemChanged( object sender, PropertyChangedEventArgs e )
        {
            // Only the move to eUnavailable is relayed; going back to eAvailable raises nothing
            // here. The cast holds because this handler is attached only to BrokenShortcutItemEx
            // items.
            if( "Status" == e.PropertyName && EnumBrokenShortcutItemStatus.eUnavailable == ( sender as BrokenShortcutItemEx ).Status )
                OnPropertyChanged( "UncheckedBrokenShortcutItem" );
        }

        private bool _bIsChecked;
        private EnumDriveItemStatus _nStatus;
        private uint _nAllShortcuts;
        private uint _nBrokenShortcuts;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( string strProperty )
        {
            if( null != PropertyChanged )
                PropertyChanged( this, new PropertyChangedEventArgs( strProperty ) );
        }
    }

    /// <summary>
    /// A shortcut file whose target is gone.
    /// </summary>
    public class BrokenShortcutItemEx : INotifyPropertyChanged
    {
        public string LinkPath { get; set; }
        public string TargetPath { get; set; }

        public EnumBrokenShortcutItemStatus Status
        {
            get { return _nStatus; }
            set { if( _nStatus != value ) { _nStatus = value; OnPropertyChanged( "Status" ); } }
        }

        private EnumBrokenShortcutItemStatus _nStatus = EnumBrokenShortcutItemStatus.eAvailable;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( string strProperty )
        {
            if( null != PropertyChanged )
                PropertyChanged( this, new PropertyChangedEventArgs( strProperty ) );
        }
    }
}
