using System;



using System.Runtime.InteropServices;

namespace BELVIVEL.Common
{
    /// <summary>
    /// P/Invoke entry points into ASRIOP2.dll. All are stdcall with SetLastError set, so
    /// Marshal.GetLastWin32Error is meaningful after each call. Strings go in and out as ANSI
    /// (LPStr). For the string returned by GU, the marshaller frees the native buffer with
    /// CoTaskMemFree.
    /// </summary>
    public class AsriopInterop
    {
		/// <summary>
		/// Checks with the registration server whether the registration still has an activation left, so that a deactivation will be accepted.
		/// </summary>
		/// <param name="i_sEmailAddress"></param>
		[DllImport("ASRIOP2.dll", EntryPoint = "RC", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern int RC([MarshalAs(UnmanagedType.LPStr)] String i_sEmailAddress);

		/// <summary>
		/// The struct is passed by reference, so the native side can both read it and fill it in.
		/// </summary>
		[DllImport("ASRIOP2.dll", EntryPoint = "RG", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern int RG(ref INTEROP_REGISTRATIONDATA io_tagRegData);

		/// <summary>
		/// SS sets the serial number.
		/// </summary>
		/// <param name="i_sSerialNumber"></param>
		[DllImport("ASRIOP2.dll", EntryPoint = "SS", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern int SS([MarshalAs(UnmanagedType.LPStr)] String i_sSerialNumber);

		/// <summary>
		/// SNC checks the current serial number against the current drive serial number.
		/// </summary>
		[DllImport("ASRIOP2.dll", EntryPoint = "SNC", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern int SNC( );

		/// <summary>
		/// UCSD updates the Security Descriptors associated with registry keys and file system folders and files, so that limited users can modify the appropriate ones.
		/// </summary>
		[DllImport("ASRIOP2.dll", EntryPoint = "UCSD", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern int UCSD( );

		/// <summary>
		/// GSND gets the previously set serial number.
		/// </summary>
		/// <param name="io_SerialNumberData"></param>
		[DllImport("ASRIOP2.dll", EntryPoint = "GSND", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern int GSND(ref INTEROP_SERIALNUMBERDATA io_SerialNumberData);

		/// <summary>
		/// Gets the URL for the given URL type.
		/// </summary>
		/// <param name="i_sUrlType"></param>
		[DllImport("ASRIOP2.dll", EntryPoint = "GU", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		[return: MarshalAs(UnmanagedType.LPStr)]
		public static extern string GU([MarshalAs(UnmanagedType.LPStr)] String i_sUrlType);

		/// <summary>
		/// DASN deactivates the serial number, freeing up a registration activation for a future reactivation.
		/// Prior to calling this method, the serial number must be set.
		/// </summary>
		[DllImport("ASRIOP2.dll", EntryPoint = "DASN", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern int DASN( );

		/// <summary>
		/// A Boolean return is marshalled by default as a 4-byte Win32 BOOL, so any non-zero value
		/// reads as true.
		/// </summary>
		[DllImport("ASRIOP2.dll", EntryPoint = "IGP", SetLastError = true, CallingConvention=CallingConvention.StdCall )]
		public static extern Boolean IGP( );
    }
}
