/*
 * Fetches one message from the web service on a background thread and hands the parsed result to a
 * callback. GetMessage stores the type and callback in fields, then starts a BackgroundWorker
 * whose DoWork handler builds the query URL, issues a GET, and picks StatusMessage or AdMessage by
 * type to parse the body. Every exception is swallowed and the callback still runs, so the caller
 * sees null when nothing usable came back. The callback runs on the worker thread, which is why
 * MessageViewModel marshals it through the dispatcher.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using BELVIVEL.Common;

namespace InAppMessage
{
	public delegate void MessageRetrievalCompletedEventHandler(object sender, EventArgs e);

	public class MessageRetriever
	{
		Message.Type retrieveMessageType = Message.Type.ApplicationAd;
		Action<Message> messageRetrievedCallback;

		/// <summary>
		/// The worker reads these fields when it runs, so each instance supports one request at a
		/// time.
		/// </summary>
		public void GetMessage(Message.Type messageType, Action<Message> callback)
		{
			retrieveMessageType = messageType;
			messageRetrievedCallback = callback;

			BackgroundWorker worker = new BackgroundWorker();

			worker.DoWork += new DoWorkEventHandler(GetMessageFromServer);

			worker.RunWorkerAsync();
		}

		private void GetMessageFromServer(object sender, DoWorkEventArgs args)
		{
			Message retrievedMessage = null;

			try
			{
				// Construct our request.
				string messageUrl = BELVIVEL.Common.Url.GetUrl("InAppMessaging", "https://messages.example/ads/ad.php");

				// For SystemTrayAd this appends "?SN=<serial>&type=2&version=<version>".
				messageUrl += String.Format(
							"?SN={0}&type={1}&version={2}",
							WPFData.ProgramData.Current.SerialNumber, (int)retrieveMessageType, WPFData.ProgramData.Current.Version);

				// Check for a test override
				string overrideDaysLeft = Config.GetValue("DaysLeftTest", "");
				// An empty config value adds nothing; any other value is passed on as the dl
				// parameter.
				if (0 < overrideDaysLeft.Length)
				{
					messageUrl += String.Format("&dl={0}", overrideDaysLeft);
				}

				// Use TLS 1.2, which is required to hit our secure advertisement URL.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

				// Get the request's response and read the contents into a string.
				var request = (HttpWebRequest)WebRequest.Create(messageUrl);
				request.Method = "GET";
				// Thirty seconds, in milliseconds, for GetResponse to complete.
				request.Timeout = 30000;

				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					StreamReader readStream = new StreamReader(response.GetResponseStream());
					string messageBuffer = readStream.ReadToEnd();

					// An empty body leaves the message null, the same result as a failure.
					if (false == String.IsNullOrEmpty(messageBuffer))
					{
						// Every type except SubscriptionStatus is parsed as an ad.
						if (Message.Type.SubscriptionStatus != retrieveMessageType)
						{
							retrievedMessage = new AdMessage(retrieveMessageType);
						}
						else
						{
							retrievedMessage = new StatusMessage();
						}
						// If parsing throws, the exception is swallowed but the partly filled
						// message is still passed to the callback.
						retrievedMessage.ParseMessageInfo(messageBuffer);
					}

					response.Close();
				}
			}
			catch (WebException webException)
			{
				// Swallow web exceptions - we might catch them due to a network related issue.
				if (null != webException.Response)
				{
					// Closing the error response releases its connection.
					webException.Response.Close();
				}
			}
			catch (Exception)
			{
				// Swallow exceptions.
			}

			if (null != messageRetrievedCallback)
			{
				messageRetrievedCallback(retrievedMessage);
			}
		}
	}
}
