/*
 * Holds a native property manager pointer and hands its teardown to DestroyPropertyManager.
 */
using System;

using System.Runtime.InteropServices;

public partial class CPropMgrProxy : IDisposable
{
	unsafe CPropertyManager* m_pPropMgr;

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool IsDispose)
	{
		// Only Dispose(true) tears it down. A false argument does nothing.
		if (IsDispose == true)
		{
			DestroyPropertyManager();
		}
	}

	#region IDisposable Members
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	#endregion
}
