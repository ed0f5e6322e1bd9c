/*
 * Models one volume for selection in a bindable list. The native constructor reads a packed volume
 * record, and only SelectedStatus raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace WPFDataRecoveryWrapper
{
	public class VolumeItem : INotifyPropertyChanged
	{
		private uint nIndex;
		private uint nVolumeType;
		private uint nMediaType;
		private ulong nMagSig;
		private string strVolumeName;
		private string strVolumeLabel;
		private bool bSelected;

		public VolumeItem()
		{
			nIndex = 0u;
			nVolumeType = 0u;
			nMediaType = 0u;
			nMagSig = 0ul;
			bSelected = false;
			strVolumeName = "";
			strVolumeLabel = "";
		}

		/// <summary>
		/// Copies the selection too, unlike FileItem's copy constructor.
		/// </summary>
		public VolumeItem(VolumeItem item)
		{
			nIndex = item.nIndex;
			nVolumeType = item.nVolumeType;
			nMediaType = item.nMediaType;
			nMagSig = item.nMagSig;
			strVolumeName = item.strVolumeName;
			strVolumeLabel = item.strVolumeLabel;
			bSelected = item.bSelected;
		}

		/// <summary>
		/// Reads index, volume type and media type as 4-byte values at offsets 0, 4 and 8. It then
		/// reads a 64-bit value at 16, skipping bytes 12 to 15, and a native string at 24.
		/// strVolumeLabel stays null here, whereas the default constructor sets it to an empty
		/// string.
		/// </summary>
		public unsafe VolumeItem(_VolInfoPkg* item)
		{
			byte* pkg = (byte*)item;
			nIndex = *(uint*)pkg;
			nVolumeType = *(uint*)(pkg + 4);
			nMediaType = *(uint*)(pkg + 8);
			nMagSig = *(ulong*)(pkg + 16);
			strVolumeName = new string(Module1.wt((std.NativeWString*)(pkg + 24)));
			bSelected = false;
		}

		/// <summary>
		/// RawDiskData uses this value to look the volume up in its native volume list.
		/// </summary>
		public uint Index
		{
			get
			{
				return nIndex;
			}
			set
			{
				nIndex = value;
			}
		}

		public string VolumeName
		{
			get
			{
				return strVolumeName;
			}
			set
			{
				strVolumeName = value;
			}
		}

		public bool SelectedStatus
		{
			get
			{
				return bSelected;
			}
			set
			{
				bSelected = value;
				NotifyPropertyChanged("SelectedStatus");
			}
		}

		public string VolumeLable
		{
			get
			{
				return strVolumeLabel;
			}
			set
			{
				strVolumeLabel = value;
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
