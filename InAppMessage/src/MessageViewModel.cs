using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Resources;

namespace InAppMessage
{
	// Stores our in app message along with various other
	// data required by the app and view.
	class MessageViewModel : INotifyPropertyChanged
	{
		AdMessage messageAd;
		Size adjustedMessageAdSize;
		Matrix transformFromDevice;
		public AdMessage Ad
		{
			get
			{
				return messageAd;
			}
			set
			{
				if (messageAd == value)
				{
					return;
				}
				messageAd = value;
				OnPropertyChanged("Ad");
			}
		}

		public Size AdjustedAdSize
		{
			get
			{
				return adjustedMessageAdSize;
			}
			set
			{
				if (Size.Equals(adjustedMessageAdSize, value))
				{
					return;
				}
				adjustedMessageAdSize = value;
				OnPropertyChanged("AdjustedAdSize");
			}
		}

		public event MessageRetrievalCompletedEventHandler MessageRetrievalCompleted;

		public void SetTransformMatrix(Matrix transform)
		{
			transformFromDevice = transform;
		}

		public void RetrieveMessage(Message.Type messageType)
		{
			MessageRetriever messageRetriever = new MessageRetriever();

			messageRetriever.GetMessage(messageType, MessageRetrieved);
		}

		private void MessageRetrieved(Message retrievedMessage)
		{
			// The dispatcher won't execute actions we enqueue
			// after it has been shutdown.  We would like our
			// message window to close when then main thread
			// is shutdown.
			Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					Ad = retrievedMessage as AdMessage;

					if (null != Ad)
					{
						// Compute the adjusted message ad size.
						try
						{
							AdjustedAdSize = (Size)transformFromDevice.Transform(new Point(Ad.Width, Ad.Height));
						}
						catch (Exception)
						{
							Ad = null;
						}
					}

					if (null != MessageRetrievalCompleted)
					{
						MessageRetrievalCompleted(this, null);
					}
				})
			);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (null != handler) 
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
