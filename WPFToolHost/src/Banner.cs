/*
 * Holds the image, title and text of a banner and raises change notifications for bound views. The
 * derived Show flag is announced too whenever any of the three changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace WPFToolHost
{
	/// <summary>
	/// A banner is a image/text title/text sequence that can be shown to the user.
	/// </summary>
	public class Banner : INotifyPropertyChanged
	{
		#region Data Members

		private ImageSource m_oImage;
		private string m_strTitle;
		private string m_strText;

		#endregion

		#region Properties

		public ImageSource Image { 
			get
			{
				return m_oImage;
			}
			set
			{
				// The early return skips both notifications when the same instance is assigned
				// again.
				if (m_oImage == value)
					return;
				m_oImage = value;
				// Show is announced alongside Image because Show is computed from it. Listeners
				// re-read Show and get the new result.
				OnPropertyChanged("Show");
				OnPropertyChanged("Image");
			}
		}
		public string Title { 
			get
			{
				return m_strTitle;
			}
			set
			{
				if (String.Equals(m_strTitle, value ))
					return;
				m_strTitle = value;
				OnPropertyChanged("Show");
				OnPropertyChanged("Title");
			}
		}
		public string Text { 
			get
			{
				return m_strText;
			}
			set
			{
				if (String.Equals(m_strText, value))
					return;
				m_strText = value;
				OnPropertyChanged("Show");
				OnPropertyChanged("Text");
			}
		}

		/// <summary>
		/// True when any piece is present. An empty title or text counts as absent, the same as
		/// null.
		/// </summary>
		public bool Show { get { return ( null != Image ) || !String.IsNullOrEmpty(Title) || !String.IsNullOrEmpty(Text); } }
		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		public virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot leave a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
