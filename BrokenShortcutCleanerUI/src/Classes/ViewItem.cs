/*
 * Wraps one model object as a row of the flat list: a group at Level 0, a drive at Level 1 or a
 * broken shortcut at Level 2. Writing ItemCheckStatus pushes the check to the wrapped object, and
 * the On...Changed handlers, attached when an object is first assigned, pull the object's state
 * back into the row. The handlers write the field directly rather than the property, so a change
 * coming from the model is not pushed back to it.
 */
using System.ComponentModel;

namespace BrokenShortcutCleanerUI.Classes
{
    public class ViewItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Any change of the shortcut item is re-announced; a Status change maps eAvailable to
        /// checked and eUnavailable to unchecked, and any other status leaves the check unchanged
        /// but still raises ItemCheckStatus.
        /// </summary>
        public void OnBrokenShortcutItemChanged( object sender, PropertyChangedEventArgs e )
        {
            OnPropertyChanged( "BrokenShortcutItem" );

            if( "Status" == e.PropertyName )
            {
                switch( ( sender as BrokenShortcutItemEx ).Status )
                {
                    //check status
                    case EnumBrokenShortcutItemStatus.eAvailable:
                        _bItemCheckStatus = true;
                        break;

                    //uncheck status
                    case EnumBrokenShortcutItemStatus.eUnavailable:
                        _bItemCheckStatus = false;
                        break;
                }

                OnPropertyChanged( "ItemCheckStatus" );
            }
        }

        /// <summary>
        /// Mirrors the drive's IsChecked into the row without writing back to the drive.
        /// </summary>
        public void OnDriveItemChanged( object sender, PropertyChangedEventArgs e )
        {
            OnPropertyChanged( "DriveItem" );

            if( "IsChecked" == e.PropertyName )
            {
                _bItemCheckStatus = (sender as TargetDriveInfoEx).IsChecked;
                OnPropertyChanged( "ItemCheckStatus" );
            }
        }

        /// <summary>
        /// Mirrors the group's check into the row in the same way.
        /// </summary>
        public void OnGroupItemChanged( object sender, PropertyChangedEventArgs e )
        {
            OnPropertyChanged( "GroupItem" );

            if( "GroupItemCheckStatus" == e.PropertyName )
            {
                _bItemCheckStatus = (sender as GroupItem).GroupItemCheckStatus;
                OnPropertyChanged( "ItemCheckStatus" );
            }
        }
        
        public uint GroupID
        {
            get
		    {
			    return _nGroupID;	
		    }
            set
		    {
                if( _nGroupID != value )
                {
			        _nGroupID = value;	
                    OnPropertyChanged( "GroupID" );
                }
		    }
        }

        public uint Level
        {
            get
            {
                return _nLevel;
            }
            set
            {
                if( _nLevel != value )
                {
                    _nLevel = value;
                    OnPropertyChanged( "Level" );
                }
            }
        }

        /// <summary>
        /// A listener is attached only on the assignment that replaces null, and here it is
        /// OnGroupItemChanged; DriveItem and BrokenShortcutItem below follow the same pattern.
        /// </summary>
        public GroupItem GroupItem
        {
            get
            {
                return _tagGroupItem;
            }
            set
            {
                if( _tagGroupItem == value )
                    return;

                bool bRegisteredListener = true;
                if( null == _tagGroupItem )
                    bRegisteredListener = false;

                _tagGroupItem = value;

                if( false == bRegisteredListener )
                    _tagGroupItem.PropertyChanged += new PropertyChangedEventHandler( OnGroupItemChanged );

                OnPropertyChanged( "GroupItem" );
            }
        }

        public TargetDriveInfoEx DriveItem
        {
            get
            {
                return _tagDriveItem;
            }
            set
            {
                if( _tagDriveItem == value )
                    return;

                bool bRegisteredListener = true;
                if( null == _tagDriveItem )
                    bRegisteredListener = false;

                _tagDriveItem = value;

                if( false == bRegisteredListener )
                    _tagDriveItem.PropertyChanged += new PropertyChangedEventHandler( OnDriveItemChanged );

                OnPropertyChanged( "DriveItem" );
            }
        }

        public BrokenShortcutItemEx BrokenShortcutItem
        {
            get
            {
                return _tagBrokenShortcutItem;
            }
            set
            {
                if( _tagBrokenShortcutItem == value )
                    return;

                bool bRegisteredListener = true;
                if( null == _tagBrokenShortcutItem )
                    bRegisteredListener = false;

                _tagBrokenShortcutItem = value;

                if( false == bRegisteredListener )
                    _tagBrokenShortcutItem.PropertyChanged += new PropertyChangedEventHandler( OnBrokenShortcutItemChanged );

                OnPropertyChanged( "BrokenShortcutItem" );
            }
        }

        /// <summary>
        /// No equality check: every write updates the wrapped object chosen by Level, which
        /// notifies back through the matching handler, and then raises ItemCheckStatus. At Level 2,
        /// true becomes eAvailable and false becomes eUnavailable; a Level other than 0, 1 or 2
        /// only stores the value.
        /// </summary>
        public bool ItemCheckStatus
        {
            get
            {
                return _bItemCheckStatus;
            }
            set
            {
                _bItemCheckStatus = value;

                switch( _nLevel )
                {
                    case 0:
                        {                            
                            _tagGroupItem.GroupItemCheckStatus = _bItemCheckStatus;                            
                        }
                        break;

                    case 1:
                        {
                            _tagDriveItem.IsChecked = _bItemCheckStatus;
                        }
                        break;

                    case 2:
                        {                            
                            _tagBrokenShortcutItem.Status = ( _bItemCheckStatus ) ? EnumBrokenShortcutItemStatus.eAvailable : EnumBrokenShortcutItemStatus.eUnavailable;
                        }
                        break;
                }

                OnPropertyChanged( "ItemCheckStatus" );
            }
        }
        
        /// <summary>
        /// The adapter clears this on every row while removal runs.
        /// </summary>
        public bool ItemUnLocked
        {
            get
            {
                return _bItemUnLocked;
            }
            set
            {
                if( value == _bItemUnLocked )
                    return;

                _bItemUnLocked = value;
                OnPropertyChanged( "ItemUnLocked" );
            }
        }

        /// <summary>
        /// Plain storage set by HideItems; unlike the other properties, writing it raises no change
        /// notification.
        /// </summary>
        public bool IsShowItem
        {
            get
            {
                return _bIsShowItem;
            }
            set
            {
                _bIsShowItem = value;
            }
        }
        
        #region Private Members and Methods
        private uint _nGroupID;
        /// <summary>
        /// 0 is a group, 1 a drive and 2 a broken shortcut; the value selects which of the three
        /// references below ItemCheckStatus writes to.
        /// </summary>
        private uint _nLevel;
        private GroupItem _tagGroupItem;
        private TargetDriveInfoEx _tagDriveItem;
        private BrokenShortcutItemEx _tagBrokenShortcutItem;

        private bool _bItemCheckStatus;
        private bool _bItemUnLocked;
        private bool _bIsShowItem;
       	#endregion



        #region INotifyPropertyChanged 成员
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( string strProperty )
        {
            if( null != PropertyChanged )
                PropertyChanged( this, new PropertyChangedEventArgs( strProperty ) );
        }
        #endregion        
    }
}
