using System;
using System.Linq;
using System.IO;



using System.Diagnostics;

namespace BELVIVEL.Common
{
	public class AntiVirusInfo
	{

		/// <summary>Reads DefVer.txt from the antivirus definitions folder to find the installed threat definitions version and its release date.
		/// </summary>
		/// <param name="DefsVersion_String">out DefinitionsVersion</param>
		/// <param name="DefsDateTimeDisplay_String">out The date the definitions were released.</param>
		/// <returns>true if successful</returns>
		static public bool WhatThreatDefVersionIsInstalled(out string DefsVersion_String, out string DefsDateTimeDisplay_String)
		{

			// Both outs are set to empty first, so every false return still leaves them assigned.
			DefsVersion_String = "";
			DefsDateTimeDisplay_String = "";

			try
			{
				string sVPSDefVerFileName = Path.Combine(Config.InstallDir, "Antivirus", "Definitions", "DefVer.txt");
				if (File.Exists(sVPSDefVerFileName))
				{
					try
					{
						using (StreamReader oSR = new StreamReader(sVPSDefVerFileName))
						{
							String sVelocityDefVer;
							while ((sVelocityDefVer = oSR.ReadLine()) != null)
							{
								// Format: "121019-0,2012-10-19 11:42:25"
								//         "140819-0,2014-08-20 07:44:14"
								//   Just need the first parts, up to the comma to start with, but let's also try to do the date "TIMES".

								char[] SplitChars = ",".ToCharArray();
								String[] Parts = null;
								// A count of 2 keeps any later commas inside the date part. A line
								// with no comma fails on Parts[1] and ends in the catch below,
								// returning false.
								Parts = sVelocityDefVer.Split(SplitChars, 2);

								string sPart1 = Parts[0];
								string sPart2 = Parts[1];

								sPart1.Trim();
								sPart2.Trim();

								// Parsed and then reformatted with the current culture, so the
								// display string follows the user's locale rather than the file's
								// layout.
								DateTime oDateTimeParsed  = DateTime.Parse (sPart2 );

								string sParsedDateTime = oDateTimeParsed.ToString ();

								DefsVersion_String = sPart1;
								DefsDateTimeDisplay_String = sParsedDateTime;

								// Only the first line is used. An empty file leaves both outs
								// empty yet still returns true.
								break;
							}
						}
					}
					catch (Exception err)
					{
						Trace.TraceInformation("Failed trying to read DefVer.txt (\"" + sVPSDefVerFileName + "\").\n" + err.Message);
						return false;
					}
				}
				else
				{
					Trace.TraceInformation("DefVer.txt (\"" + sVPSDefVerFileName + "\") was not found.");
					return false;
				}
			}
			catch (Exception Other_Error)
			{
				Trace.TraceInformation("Failed trying to locate DefVer.txt.\n" + Other_Error.Message);
				return false;
			}

			return true;
		}
	}
}
