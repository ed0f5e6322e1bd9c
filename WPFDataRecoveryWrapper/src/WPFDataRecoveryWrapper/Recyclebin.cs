/*
 * Wraps a native recycle bin and a native file list. GetRecyclebinItems calls zr on the list and
 * runs the native enumeration while a global GCHandle points at this object. Assigning CurrentItem
 * stamps the item with a list position and Source 1. Restore, discard and preview pass the item's
 * Index to the bin, and Dispose releases both native objects once.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WPFDataRecoveryWrapper
{
	public class Recyclebin : INotifyPropertyChanged, IDisposable
	{
		private unsafe CRecyclebin* m_pRecycleBin;
		private unsafe std.NativeFileList* m_pFileHandleVec;
		private FileItem m_tagCurrentItem;

		private unsafe void ReleaseNativeObjects()
		{
			CRecyclebin* recycleBin = m_pRecycleBin;
			if (recycleBin != null)
			{
				m_pRecycleBin = null;
				Module1.ahk(recycleBin, 1u);
			}
			std.NativeFileList* fileHandleVec = m_pFileHandleVec;
			if (fileHandleVec != null)
			{
				m_pFileHandleVec = null;
				Module1.zb(fileHandleVec, 1u);
			}
		}

		public unsafe FileItem CurrentItem
		{
			get
			{
				return m_tagCurrentItem;
			}
			set
			{
				m_tagCurrentItem = value;
				// Uses the same derivation as RawDiskData.CurrentFileItem: one less than
				// Module1.zp's result, so 3 gives index 2.
				m_tagCurrentItem.Index = Module1.zp(m_pFileHandleVec) - 1u;
				m_tagCurrentItem.Source = 1u;
				NotifyPropertyChanged("CurrentItem");
			}
		}

		public unsafe void EmptyRecycleBin()
		{
			Module1.adr(m_pRecycleBin);
		}

		public unsafe void GetRecyclebinItems()
		{
			Module1.zr(m_pFileHandleVec);
			// The handle is freed as soon as adm returns, so Module1.no, passed to adk, can reach
			// this object only during this call.
			Module1.gRecyclebinHandle = GCHandle.Alloc(this);
			Module1.adk(m_pRecycleBin, (void*)Module1.no);
			Module1.adm(m_pRecycleBin, m_pFileHandleVec);
			Module1.gRecyclebinHandle.Free();
		}

		public unsafe int RestoreItem(FileItem item)
		{
			// Returns the native result unchanged. Unlike HiddenFileData, this does not update
			// FileStatus.
			return Module1.ado(m_pRecycleBin, item.Index);
		}

		public unsafe void DiscardItem(FileItem item)
		{
			Module1.adq(m_pRecycleBin, item.Index);
		}

		public unsafe void PreviewItem(FileItem item)
		{
			Module1.ads(m_pRecycleBin, item.Index);
		}

		public unsafe void PrepareRecycleBinEnv()
		{
			Module1.adt(m_pRecycleBin);
		}

		public unsafe void ReleaseRecycleBinEnv()
		{
			Module1.adu(m_pRecycleBin);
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
