/*
 * Tries to reconnect any remembered mapped network drive on every letter from A: to Z:, logging
 * and returning false if an exception escapes.
 */
using System;
using System.Diagnostics;
using System.Linq; 
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;



namespace BELVIVEL.Common
{
    public static class Helpers
    {
		public static bool NetRestoreAllConnections()
		{
			try
			{
				// Try to re-establish any mapped drive from A: to Z:
				for (char chDrv = 'A'; chDrv <= 'Z'; chDrv++)
					{
						// Letters with no remembered connection are also tried, and the call's
						// result is not checked.
						WinAPI.WNetRestoreSingleConnectionW(IntPtr.Zero, string.Format("{0}:", chDrv), false);
					}

				return true;
			}
			catch (Exception oException)
			{
				System.Diagnostics.Trace.TraceError(oException.Message);
				return false;
			}

		}		
    }
}
