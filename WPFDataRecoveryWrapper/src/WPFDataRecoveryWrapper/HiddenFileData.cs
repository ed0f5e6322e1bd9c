/*
 * Wraps a native hidden-file pump behind bindable properties. Actions on a FileItem pass its Index
 * to the pump. ServiceStatus and Interval read and write pump state directly instead of caching
 * it. Assigning CurrentItem stamps the item with a position from the pump and Source 2. Dispose
 * releases the pump once.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WPFDataRecoveryWrapper
{
	public class HiddenFileData : INotifyPropertyChanged, IDisposable
	{
		private unsafe CHiddenFileDataPump* m_pHiddenFileDataPump;
		private FileItem m_tagCurrentItem;

		/// <summary>
		/// Nulls the field before the release call, so a second call finds null and does nothing.
		/// </summary>
		private unsafe void ReleaseNativeObjects()
		{
			CHiddenFileDataPump* pump = m_pHiddenFileDataPump;
			if (pump != null)
			{
				m_pHiddenFileDataPump = null;
				Module1.ws(pump, 1u);
			}
		}

		public unsafe void InitHiddenFileDataWrapper()
		{
			// The GCHandle in Module1.gHiddenFileDataHandle is allocated before the pump calls and
			// freed right after them. It therefore resolves to this object only while those calls
			// run, which is also when Module1.jk is handed to tc as a raw pointer.
			Module1.gHiddenFileDataHandle = GCHandle.Alloc(this);
			Module1.sw(m_pHiddenFileDataPump);
			Module1.tc(m_pHiddenFileDataPump, (void*)Module1.jk);
			Module1.sx(m_pHiddenFileDataPump);
			Module1.gHiddenFileDataHandle.Free();
		}

		public unsafe void RestoreFile(FileItem item)
		{
			Module1.sy(m_pHiddenFileDataPump, item.Index);
			// Status 1 marks a restored item here, and DiscardFile sets 2.
			item.FileStatus = 1u;
		}

		public unsafe void DiscardFile(FileItem item)
		{
			Module1.sz(m_pHiddenFileDataPump, item.Index);
			item.FileStatus = 2u;
		}

		public unsafe void PreviewItem(FileItem item)
		{
			Module1.ta(m_pHiddenFileDataPump, item.Index);
		}

		public unsafe void ReleaseAllResources()
		{
			Module1.tq(m_pHiddenFileDataPump);
		}

		public unsafe void InitSettingEvn()
		{
			Module1.tg(m_pHiddenFileDataPump);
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
				m_tagCurrentItem.Index = Module1.tb(m_pHiddenFileDataPump);
				m_tagCurrentItem.Source = 2u;
				NotifyPropertyChanged("CurrentItem");
			}
		}

		public unsafe bool ServiceStatus
		{
			get
			{
				return Module1.tl(m_pHiddenFileDataPump);
			}
			set
			{
				Module1.tm(m_pHiddenFileDataPump, value);
				NotifyPropertyChanged("ServiceStatus");
			}
		}

		public unsafe int Interval
		{
			get
			{
				return Module1.tn(m_pHiddenFileDataPump);
			}
			set
			{
				Module1.to(m_pHiddenFileDataPump, value);
				NotifyPropertyChanged("Interval");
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
