/*
 * Holds a restore dialog's destination choice as bindable state. FilePath raises PropertyChanged
 * on every set, ExclusiveDrive normalises a bare drive letter, and setting ShowFolderBroweDlg to
 * true calls ShowFolderDialog.
 */
using System.ComponentModel;

namespace WPFDataRecoveryWrapper
{
	public partial class DestinationDlgData : INotifyPropertyChanged
	{
		private string m_strFilePath;
		private string m_strExclusiveDrive;

		public string FilePath
		{
			get
			{
				return m_strFilePath;
			}
			set
			{
				m_strFilePath = value;
				NotifyPropertyChanged("FilePath");
			}
		}

		public string ExclusiveDrive
		{
			get
			{
				return m_strExclusiveDrive;
			}
			set
			{
				m_strExclusiveDrive = value;
				// A one-character value such as "E" is stored as "E:\"; longer values are stored
				// unchanged.
				if (value.Length == 1)
				{
					m_strExclusiveDrive = m_strExclusiveDrive + ":\\";
				}
			}
		}

		public bool ShowFolderBroweDlg
		{
			set
			{
				// This is a write-only trigger; setting it to false does nothing.
				if (value)
				{
					ShowFolderDialog();
				}
			}
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;

		protected virtual void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		private void NotifyPropertyChanged(string strInfo)
		{
			RaisePropertyChanged(this, new PropertyChangedEventArgs(strInfo));
		}
	}
}
