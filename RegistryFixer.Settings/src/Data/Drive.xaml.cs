/*
 * Holds one drive entry for the drive picker: its letter, label, type, selection flag, bit mask
 * and small shell icon. Each property raises PropertyChanged when it changes, so bound views and
 * MainSettingsData stay in step. Only Selected can be set from outside; the constructor fixes the
 * rest.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace RegistryFixer.Settings.Data
{
    class Drive : INotifyPropertyChanged
	{
        public char Letter
        {
			get { return letter; }
			// Unlike the other setters, this one raises the event even when the letter has not
			// changed.
			private set { letter = value; OnPropertyChanged("Letter"); }
        }
		public string Name
		{
			get { return name; }
			private set { if (string.Equals(name, value)) return; name = value; OnPropertyChanged("Name"); }
		}
        public DriveType DriveType
        {
            get { return driveType; }
            private set 
            {
                if (driveType == value) return;
                driveType = value;
                OnPropertyChanged("DriveType");
            }
        }
		/// <summary>
		/// This is the only publicly settable property. MainSettingsData listens for its change
		/// event to refresh its derived drive summaries.
		/// </summary>
		public bool Selected
        {
			get { return selected; }
			set
			{
				if (selected == value) return;
				selected = value; OnPropertyChanged("Selected");
			}
        }
        public ImageSource Image
        {
			get { return image; }
			private set
			{
				if (image == value) return;
				image = value; OnPropertyChanged("Image");
			}
        }
        /// <summary>
        /// This is the drive's single bit within the stored drive mask. Drives computes it, and
        /// MainSettingsData.Save ORs together the bits of the selected drives.
        /// </summary>
        public UInt32 Mask
        {
			get { return mask; }
			private set
			{
				if (mask == value) return;
				mask = value; OnPropertyChanged("Mask");
			}
		}

		public override string ToString() { return string.Format("{0} ({1}:)", Name, Letter); }

        public Drive(char cLetter, string strName, DriveType eDriveType, UInt32 dwMask, bool bSelected = false)
        {
            Letter = cLetter;
            Name = strName;
            DriveType = eDriveType;
            Mask = dwMask;
            Selected = bSelected;
            // The icon is looked up through the shell for the drive's root path, so building a
            // Drive makes one shell call.
            Image = Global.GetDiskImage(cLetter);
        }

        private char letter;
        private string name;
        private DriveType driveType;
        private bool selected;
        private ImageSource image;
        private UInt32 mask;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot lead to invoking null.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
