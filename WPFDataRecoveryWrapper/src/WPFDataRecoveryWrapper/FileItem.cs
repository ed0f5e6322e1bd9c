/*
 * Models one recoverable file as a bindable row used by the recycle-bin, hidden-file and raw-disk
 * wrappers. The native constructor copies fields out of a packed native record at fixed byte
 * offsets. The owning wrapper then sets Index and Source when the item becomes its current item.
 * Timestamps stay as raw 64-bit FILETIME values and turn into UTC DateTime only when read. Only
 * some setters raise PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace WPFDataRecoveryWrapper
{
	public class FileItem : INotifyPropertyChanged
	{
		private string strFileName;
		private string strFileNameExt;
		private string strFilePath;
		private ulong nFileSize;
		private uint nFileStyle;
		private uint nRate;
		private uint nFileStatus;
		/// <summary>
		/// Starts at uint.MaxValue. A wrapper overwrites it with its native position when the item
		/// is assigned as its current item.
		/// </summary>
		private uint nIndex;
		/// <summary>
		/// Identifies the wrapper that claimed the item: Recyclebin sets 1, HiddenFileData sets 2
		/// and RawDiskData sets 3. The value is 0 before any of them sets it.
		/// </summary>
		private uint nSource;
		private uint nBehaviorStatus;
		private bool bSelected;
		private bool bEnabled;
		private bool bCanBePreviewed;
		private bool bRestoring;
		private ulong nCreateDateTime;
		private ulong nModifiedDateTime;
		private ulong nMFTUpdateDateTime;
		private ulong nAccessDateTime;

		/// <summary>
		/// Reads a native file record by byte offset. Three native strings sit at 4, 32 and 60,
		/// which are 28 bytes apart. Size is at 88, style at 100, rate at 104 and status at 116,
		/// with four 8-byte timestamps at 128 to 152. The offsets must match the native layout
		/// exactly, or the fields read garbage. bSelected is not set and stays false.
		/// </summary>
		public unsafe FileItem(_FileHandlePkg* tagFileHandle)
		{
			byte* pkg = (byte*)tagFileHandle;
			strFileName = new string(Module1.wt((std.NativeWString*)(pkg + 4)));
			strFileNameExt = new string(Module1.wt((std.NativeWString*)(pkg + 32)));
			strFilePath = new string(Module1.wt((std.NativeWString*)(pkg + 60)));
			nFileSize = *(ulong*)(pkg + 88);
			nFileStyle = *(uint*)(pkg + 100);
			nRate = *(uint*)(pkg + 104);
			nFileStatus = *(uint*)(pkg + 116);
			nIndex = uint.MaxValue;
			nSource = 0u;
			bEnabled = true;
			bCanBePreviewed = true;
			nBehaviorStatus = 0u;
			bRestoring = false;
			nCreateDateTime = *(ulong*)(pkg + 128);
			nModifiedDateTime = *(ulong*)(pkg + 136);
			nMFTUpdateDateTime = *(ulong*)(pkg + 144);
			nAccessDateTime = *(ulong*)(pkg + 152);
		}

		/// <summary>
		/// Copies every field except bSelected, so a copy starts unselected and with no
		/// PropertyChanged subscribers.
		/// </summary>
		public FileItem(FileItem item)
		{
			strFileName = item.strFileName;
			strFileNameExt = item.strFileNameExt;
			strFilePath = item.strFilePath;
			nFileSize = item.nFileSize;
			nFileStyle = item.nFileStyle;
			nRate = item.nRate;
			nFileStatus = item.nFileStatus;
			nIndex = item.nIndex;
			nSource = item.nSource;
			bEnabled = item.bEnabled;
			bCanBePreviewed = item.bCanBePreviewed;
			nBehaviorStatus = item.nBehaviorStatus;
			bRestoring = item.bRestoring;
			nCreateDateTime = item.nCreateDateTime;
			nModifiedDateTime = item.nModifiedDateTime;
			nMFTUpdateDateTime = item.nMFTUpdateDateTime;
			nAccessDateTime = item.nAccessDateTime;
		}

		/// <summary>
		/// Leaves the three strings null. The index, source and flag defaults match the native
		/// constructor.
		/// </summary>
		public FileItem()
		{
			nFileSize = 0ul;
			nFileStyle = 0u;
			nRate = 0u;
			nFileStatus = 0u;
			nIndex = uint.MaxValue;
			nSource = 0u;
			nBehaviorStatus = 0u;
			bSelected = false;
			bEnabled = true;
			bCanBePreviewed = true;
			bRestoring = false;
			nCreateDateTime = 0ul;
			nModifiedDateTime = 0ul;
			nMFTUpdateDateTime = 0ul;
			nAccessDateTime = 0ul;
		}

		public string FileName
		{
			get
			{
				return strFileName;
			}
			set
			{
				strFileName = value;
			}
		}

		public string FileNameExt
		{
			get
			{
				return strFileNameExt;
			}
			set
			{
				strFileNameExt = value;
			}
		}

		public string FilePath
		{
			get
			{
				return strFilePath;
			}
			set
			{
				strFilePath = value;
				NotifyPropertyChanged("FilePath");
			}
		}

		public ulong FileSize
		{
			get
			{
				return nFileSize;
			}
			set
			{
				nFileSize = value;
			}
		}

		public DateTime CreateDateTime
		{
			get
			{
				// The stored count of 100-ns intervals since the FILETIME epoch is cast to long.
				// Zero gives the epoch itself. Values above long.MaxValue turn negative, which
				// makes FromFileTimeUtc throw.
				return DateTime.FromFileTimeUtc((long)nCreateDateTime);
			}
		}

		/// <summary>
		/// Write-only companion to CreateDateTime that takes the raw FILETIME value. None of the
		/// ...Value setters raise a change notification.
		/// </summary>
		public ulong CreateDateTimeValue
		{
			set
			{
				nCreateDateTime = value;
			}
		}

		public DateTime ModifiedDateTime
		{
			get
			{
				return DateTime.FromFileTimeUtc((long)nModifiedDateTime);
			}
		}

		public ulong ModifiedDateTimeValue
		{
			set
			{
				nModifiedDateTime = value;
			}
		}

		public DateTime MFTUpdateDateTime
		{
			get
			{
				return DateTime.FromFileTimeUtc((long)nMFTUpdateDateTime);
			}
		}

		public ulong MFTUpdateDateTimeValue
		{
			set
			{
				nMFTUpdateDateTime = value;
			}
		}

		public DateTime AccessDateTime
		{
			get
			{
				return DateTime.FromFileTimeUtc((long)nAccessDateTime);
			}
		}

		public ulong AccessDateTimeValue
		{
			set
			{
				nAccessDateTime = value;
			}
		}

		public uint FileStyle
		{
			get
			{
				return nFileStyle;
			}
			set
			{
				nFileStyle = value;
			}
		}

		public uint Rate
		{
			get
			{
				return nRate;
			}
			set
			{
				nRate = value;
			}
		}

		public uint FileStatus
		{
			get
			{
				return nFileStatus;
			}
			set
			{
				nFileStatus = value;
			}
		}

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

		public uint Source
		{
			get
			{
				return nSource;
			}
			set
			{
				nSource = value;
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

		public bool ItemEnabled
		{
			get
			{
				return bEnabled;
			}
			set
			{
				bEnabled = value;
				NotifyPropertyChanged("ItemEnabled");
			}
		}

		public bool ItemPreviewed
		{
			get
			{
				// The extension is compared without a leading dot and without regard to case. So
				// "lnk" or "LNK" reports false whatever bCanBePreviewed holds.
				if (strFileNameExt.ToLower() == "lnk")
				{
					return false;
				}
				return bCanBePreviewed;
			}
			set
			{
				bCanBePreviewed = value;
				NotifyPropertyChanged("ItemPreviewed");
			}
		}

		public uint BehaviorStatus
		{
			get
			{
				return nBehaviorStatus;
			}
			set
			{
				nBehaviorStatus = value;
				NotifyPropertyChanged("BehaviorStatus");
			}
		}

		public bool Restoring
		{
			get
			{
				return bRestoring;
			}
			set
			{
				bRestoring = value;
				NotifyPropertyChanged("Restoring");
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
