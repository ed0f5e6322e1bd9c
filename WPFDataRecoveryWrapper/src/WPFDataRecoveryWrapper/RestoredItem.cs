/*
 * Extends FileItem with a destination folder and file name for a restore.
 */
using System;

namespace WPFDataRecoveryWrapper
{
	public class RestoredItem : FileItem
	{
		private string strDestDir;
		private string strDestFileName;

		/// <summary>
		/// Copies nine properties through setters. Timestamps and the enabled, preview, behaviour
		/// and restoring flags keep the base constructor's defaults.
		/// </summary>
		public RestoredItem(FileItem item)
		{
			FileName = item.FileName;
			FileNameExt = item.FileNameExt;
			FilePath = item.FilePath;
			FileSize = item.FileSize;
			FileStyle = item.FileStyle;
			Rate = item.Rate;
			FileStatus = item.FileStatus;
			Index = item.Index;
			Source = item.Source;
		}

		public string DestDir
		{
			get
			{
				return strDestDir;
			}
			set
			{
				strDestDir = value;
			}
		}

		public string DestFileName
		{
			get
			{
				return strDestFileName;
			}
			set
			{
				strDestFileName = value;
			}
		}
	}
}
