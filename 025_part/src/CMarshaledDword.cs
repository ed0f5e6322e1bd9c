using System;
using System.Runtime.InteropServices;

public class CMarshaledDword : IDisposable
{
    IntPtr m_BasePointer;
    public CMarshaledDword(uint m_pPtr)
    {
        // Four bytes hold one 32-bit value; the block stays valid until Dispose frees it.
        IntPtr abc = Marshal.AllocHGlobal(4);
        m_BasePointer = abc;
        Marshal.WriteInt32(m_BasePointer, unchecked((int)m_pPtr));
    }
    void FreeBuffer()
    {
        Marshal.FreeHGlobal(m_BasePointer);
    }
    /// <summary>
    /// Native code writes through this address; it must not be used after Dispose.
    /// </summary>
    unsafe public static implicit operator uint*(CMarshaledDword m_pPtr)
    {
        return (uint*)m_pPtr.m_BasePointer.ToPointer();
    }

    public static implicit operator uint(CMarshaledDword m_pPtr)
    {
        uint o = 0;
        return (uint)Marshal.PtrToStructure(m_pPtr.m_BasePointer, o.GetType());
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool IsDispose)
    {
        if (IsDispose == true)
        {
            Marshal.FreeHGlobal(m_BasePointer);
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
