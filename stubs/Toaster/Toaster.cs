// Stands in for BELVIVEL.Common.Toaster, which hands a toast to the Windows 8 toast service (outside
// code; no served package reaches it from net48). It shows nothing and answers NotShown, so WPFToasterEngine's
// ToasterManager shows its own WPF window. Only the members WPFToasterEngine calls.
namespace BELVIVEL.Common
{
	public class Toaster
	{
		public enum MetroToastAppExitCode
		{
			ShowedToast,
			NotShown,
		}

		public MetroToastAppExitCode ShowMetroToastIfWin8orNewer(bool bWait, string strTemplate, string strImage, string strTitle, string strMessage, string strExtra)
		{
			return MetroToastAppExitCode.NotShown;
		}
	}
}
