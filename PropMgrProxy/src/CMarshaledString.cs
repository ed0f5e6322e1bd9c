/*
 * Copies a managed string into unmanaged memory as a null-terminated ANSI string and exposes it as
 * sbyte* for native calls. The pointer is valid only until Dispose frees it.
 */
using System;
using System.Runtime.InteropServices;

class CMarshaledString : IDisposable
{
    IntPtr m_pMarshaledString;
    public CMarshaledString(string i_pString)
    {
        // A null string gives IntPtr.Zero here.
        m_pMarshaledString = Marshal.StringToHGlobalAnsi(i_pString);
    }
    void FreeString()
    {
        Marshal.FreeHGlobal(m_pMarshaledString);
    }

    unsafe public static implicit operator sbyte*(CMarshaledString a)
    {
        return (sbyte*)a.m_pMarshaledString.ToPointer();
    }
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool IsDispose)
    {
        if (IsDispose == true)
        {
            Marshal.FreeHGlobal(m_pMarshaledString);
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
