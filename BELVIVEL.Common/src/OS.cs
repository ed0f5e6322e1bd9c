using System;



namespace BELVIVEL.Common
{
	public static class OS
	{
		/// <summary>
		/// Cached after the first read. There is no lock, so two threads may both compute it, with
		/// the same result.
		/// </summary>
		private static WINOS ? m_WinOS = null;
		public enum WINOS : int
		{
			UNKNOWN = 0,
			XP = 1,
			VISTA = 2,
			WIN7 = 3,
			WIN8 = 4,
			FUTURE = 5,
		} 
		public static WINOS WinOS 
		{ 
			get 
			{
				// If variable not set yet
				if (! m_WinOS.HasValue)
				{
					Version vers = Environment.OSVersion.Version; // get OS version
					// Checked newest first. Without a compatibility manifest, later Windows
					// versions report 6.2 and so show as WIN8. Version 5.0 maps to UNKNOWN.
					if (6 < vers.Major || (6 == vers.Major && 2 < vers.Minor))  m_WinOS = WINOS.FUTURE;	// Later than Windows 8
					else if (6 == vers.Major && 2 == vers.Minor) m_WinOS = WINOS.WIN8;		// Windows 8 or 2012
					else if (6 == vers.Major && 1 == vers.Minor) m_WinOS = WINOS.WIN7;		// Windows 7 or 2008 R2
					else if (6 == vers.Major && 0 == vers.Minor) m_WinOS = WINOS.VISTA;		// Windows Vista or 2008
					else if (5 == vers.Major && 0 <  vers.Minor) m_WinOS = WINOS.XP;		// Windows XP
					else m_WinOS = WINOS.UNKNOWN;											// Unknown
				}

				// Return value
				return m_WinOS.Value;
			}
		}

	}
}
