using System.Windows;
using WPFData;

namespace MainUI
{
	/// <summary>
	/// The product's serial number, activation and subscription, as the licence module reports them.
	/// </summary>
	public partial class InfoWindow : Window
	{
		public InfoWindow()
		{
			InitializeComponent();

			ProgramData data = ProgramData.Current;
			VersionText.Text = Global.LoadString("IDS_VERSION") + " " + data.Version;
			SerialText.Text = Global.LoadString("IDS_SERIAL_NUMBER") + ": " + data.SerialNumber;
			ActivationText.Text = Global.LoadString(data.IsAuthenticated ? "IDS_IS_AUTHENTICATED" : "IDS_NOT_YET_AUTHENTICATED");
			// Days left are shown only when the state is known. Exactly 1 picks the singular text,
			// so 0 and negative counts use the plural.
			SubscriptionText.Text = data.IsSubscriptionStateKnown
				? data.SubscriptionDaysLeft + " " + Global.LoadString(data.SubscriptionDaysLeft == 1 ? "IDS_SUBSCRIPTION_DAYS_LEFT_SINGULAR" : "IDS_SUBSCRIPTION_DAYS_LEFT")
				: Global.LoadString("IDS_SUBSCRIPTION_STATUS_NOT_OBTAINED");
		}
	}
}
