/*
 * Drives a synchronous scan of one volume. GetFileList publishes this object and the target
 * VolumeItem through global GCHandles, registers two native function pointers and runs the native
 * scan. ProcessValue, FilterString and CurrentFileItem raise PropertyChanged for bound views.
 * Dispose releases the native volume and file lists once each.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WPFDataRecoveryWrapper
{
	public class RawDiskData : INotifyPropertyChanged, IDisposable
	{
		private unsafe std.NativeFileList* m_pFileList;
		private unsafe std.NativeVolumeList* m_pVolumeList;
		private VolumeItem m_tagVolumeItem;
		private FileItem m_tagCurrentFileItem;
		private uint m_nProcessValue;
		private string m_strFilter;

		private unsafe void ReleaseNativeObjects()
		{
			std.NativeVolumeList* volumeList = m_pVolumeList;
			if (volumeList != null)
			{
				m_pVolumeList = null;
				Module1.za(volumeList, 1u);
			}
			std.NativeFileList* fileList = m_pFileList;
			if (fileList != null)
			{
				m_pFileList = null;
				Module1.zb(fileList, 1u);
			}
		}

		public unsafe void GetFileList(VolumeItem driveItem)
		{
			Module1.zr(m_pFileList);
			// Both handles stay valid only until the two Free calls after GetFileList returns. So
			// the pointers passed to the Set...Callback methods, Module1.jv and Module1.ju, can
			// reach these objects only during the scan.
			Module1.gRawDiskDataWrapperHandle = GCHandle.Alloc(this);
			Module1.gCurrentDriveHandle = GCHandle.Alloc(driveItem);
			Module1.SetGetCurrentItemCallback((void*)Module1.jv);
			Module1.SetProcessStatusCallback((void*)Module1.ju);
			// The volume is looked up by driveItem.Index in m_pVolumeList, so that index must come
			// from the same list.
			Module1.GetFileList(Module1.zl(m_pVolumeList, driveItem.Index), m_pFileList);
			Module1.gCurrentDriveHandle.Free();
			Module1.gRawDiskDataWrapperHandle.Free();
		}

		public unsafe void StopScanProcess(VolumeItem driveItem)
		{
			Module1.StopScanProcess(Module1.zl(m_pVolumeList, driveItem.Index));
		}

		public VolumeItem DriveItem
		{
			get
			{
				return m_tagVolumeItem;
			}
			set
			{
				m_tagVolumeItem = value;
				NotifyPropertyChanged("VolumeItem");
			}
		}

		public unsafe FileItem CurrentFileItem
		{
			get
			{
				return m_tagCurrentFileItem;
			}
			set
			{
				m_tagCurrentFileItem = value;
				// The index is one less than Module1.zp's result on the file list, so 5 gives 4. A
				// result of 0 wraps to uint.MaxValue in unchecked arithmetic.
				m_tagCurrentFileItem.Index = Module1.zp(m_pFileList) - 1u;
				m_tagCurrentFileItem.Source = 3u;
				NotifyPropertyChanged("CurrentFileItem");
			}
		}

		public uint ProcessValue
		{
			get
			{
				return m_nProcessValue;
			}
			set
			{
				m_nProcessValue = value;
				NotifyPropertyChanged("ProcessValue");
			}
		}

		public string FilterString
		{
			get
			{
				return m_strFilter;
			}
			set
			{
				m_strFilter = value;
				NotifyPropertyChanged("FilterString");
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

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseNativeObjects();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
