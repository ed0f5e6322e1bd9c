/*
 * Backs the main settings view. It loads the drive selection and the red and yellow item filters
 * from the "RegFix" store, exposes summaries of the fixed and network drive selection, and writes
 * everything back in Save. It subscribes to each Drive's change events, so toggling a drive
 * re-raises SelectedDrives, ScanFixedDrives and ScanNetworkDrives. Nothing is written until Save
 * is called.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace RegistryFixer.Settings.Data
{
    class MainSettingsData : INotifyPropertyChanged
    {
        public MainSettingsData()
        {
            StorageFile oStorage = new StorageFile("RegFix");
            // This is null when no mask has been stored, which makes Drives fall back to selecting
            // the fixed drives.
            UInt32? dwMask = oStorage.GetValue("DriveMask");

            Drives = new Drives(dwMask);

            // Both filters default to true when no value, or a value other than 0 or 1, is stored.
            ShowRedItems = oStorage.GetBool("ShowRedItems", true);
            ShowYellowItems = oStorage.GetBool("ShowYellowItems", true);

            // Only drives present now are hooked up; a drive added to the collection later would
            // not refresh the summaries.
            foreach(var oDrive in Drives)
                oDrive.PropertyChanged += OnDriveChanged;
        }

        public bool ShowYellowItems
        {
            get { return showYellowItems; }
            set
            {
                if (showYellowItems == value) return;
                showYellowItems = value; OnPropertyChanged("ShowYellowItems");
            }
        }
        public bool ShowRedItems
        {
            get { return showRedItems; }
            set
            {
                if (showRedItems == value) return;
                showRedItems = value; OnPropertyChanged("ShowRedItems");
            }
        }
        /// <summary>
        /// The setter also raises the three summary properties, because all of them are computed
        /// from this collection.
        /// </summary>
        public ObservableCollection<Drive> Drives
        {
            get { return drives; }
            private set
            {
                if (drives == value) return;
                drives = value;
                OnPropertyChanged("ScanFixedDrives");
                OnPropertyChanged("ScanNetworkDrives");
                OnPropertyChanged("SelectedDrives");
                OnPropertyChanged("Drives");
            }
        }
		/// <summary>
		/// Returns true when every fixed drive is selected, false when none is, and null when the
		/// selection is mixed. All returns true on an empty sequence, so with no fixed drives
		/// present the result is true.
		/// </summary>
		public bool? ScanFixedDrives
		{
			get 
			{
				var oFixedDrives = Drives.Where(p => DriveType.Fixed == p.DriveType);
                if (oFixedDrives.All(p => p.Selected))
					return true;
                if (oFixedDrives.All(p => !p.Selected))
					return false;
				return null;
			}
		}
        /// <summary>
        /// Applies the same three-way rule as ScanFixedDrives to network drives, and likewise
        /// reports true when there are none.
        /// </summary>
        public bool? ScanNetworkDrives
        {
            get
            {
                var oNetworkDrives = Drives.Where(p => DriveType.Network == p.DriveType);
                if (oNetworkDrives.All(p => p.Selected))
                    return true;
                if (oNetworkDrives.All(p => !p.Selected))
                    return false;
                return null;
            }
        }

        /// <summary>
        /// Returns a 26-character map from A to Z, with the letter where that drive is selected and
        /// '.' elsewhere. With C and D selected, it is "..CD" followed by 22 dots.
        /// </summary>
        public string SelectedDrives
		{
			get 
			{
				StringBuilder strMask = new StringBuilder(32);
                foreach (Drive oDrive in Drives.Where(p => p.Selected))
					strMask.Append(oDrive.Letter);

				string strDrives = strMask.ToString();
				strMask.Clear();
				for (char cLetter = 'A'; cLetter <= 'Z'; cLetter++)
					strMask.Append(-1 != strDrives.IndexOf(cLetter) ? cLetter : '.');

				return strMask.ToString();
			}
        }

        public void Save()
        {
            StorageFile oStorage = new StorageFile("RegFix");
            oStorage.SetBool("ShowRedItems", ShowRedItems);
            oStorage.SetBool("ShowYellowItems", ShowYellowItems);

            // The masks of the selected drives are ORed together, so selecting C (0x8) and D
            // (0x10) stores 0x18.
            UInt32 dwMask = 0;
            foreach (Drive oDrive in Drives.Where(p => p.Selected))
                dwMask |= oDrive.Mask;

            oStorage.SetValue("DriveMask", dwMask);

            bool? bFixedDrives = ScanFixedDrives;
            // The three-way summary is stored as 1 for all, 0 for none and 2 for mixed; the
            // network value below uses the same coding.
            oStorage.SetValue("ScanDrives", (uint) (bFixedDrives.HasValue ? (bFixedDrives.Value ? 1 : 0) : 2));

            bool? bNetworkDrives = ScanNetworkDrives;
            oStorage.SetValue("ScanNetworkDrives", (uint) (bNetworkDrives.HasValue ? (bNetworkDrives.Value ? 1 : 0) : 2));
        }

        private void OnDriveChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only selection affects the summaries, so changes to other drive properties are
            // ignored.
            if ("Selected" != e.PropertyName)
                return;

            // notify dependent variables
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDrives"));
                PropertyChanged(this, new PropertyChangedEventArgs("ScanFixedDrives"));
                PropertyChanged(this, new PropertyChangedEventArgs("ScanNetworkDrives"));
            }
        }

        private bool showYellowItems;
        private bool showRedItems;
        private ObservableCollection<Drive> drives;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
