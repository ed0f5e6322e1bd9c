using System;
using System.Windows;

namespace InAppMessage
{
	/// <summary>
	/// Started as InAppMessage.exe [type]: type 1 ApplicationAd, 2 SystemTrayAd, 3 SubscriptionStatus;
	/// none or another value gives ApplicationAd, as MessageRetriever does. The window shows itself and
	/// the program ends when it closes.
	/// </summary>
	public partial class App : Application
	{
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			Message.Type messageType = Message.Type.ApplicationAd;
			int type;
			if (0 < e.Args.Length && int.TryParse(e.Args[0], out type) && Enum.IsDefined(typeof(Message.Type), type))
			{
				messageType = (Message.Type)type;
			}

			new InAppMessageWindow(messageType, null);
		}
	}
}
