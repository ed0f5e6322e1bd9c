/*
 * Keeps one 32-bit value in a 4-byte unmanaged HGlobal block, so native code can take it as a uint
 * pointer and the caller can read it back as uint afterward. Dispose frees the block.
 */
using System;
using System.Runtime.InteropServices;

public class CMarshaledDword : IDisposable
{
    IntPtr m_BasePointer;
    public CMarshaledDword(uint dwValue)
    {
        m_BasePointer = Marshal.AllocHGlobal(4);
        // The unchecked cast keeps the bit pattern: 0xFFFFFFFF is stored as -1 and reads back as
        // 4294967295 through the uint conversion.
        Marshal.WriteInt32(m_BasePointer, unchecked((int)dwValue));
    }
    void FreeBuffer()
    {
        Marshal.FreeHGlobal(m_BasePointer);
    }
    /// <summary>
    /// The pointer stays valid only until Dispose frees the block.
    /// </summary>
    unsafe public static implicit operator uint*(CMarshaledDword marshaled)
    {
        return (uint*)marshaled.m_BasePointer.ToPointer();
    }

    public static implicit operator uint(CMarshaledDword marshaled)
    {
        return (uint)Marshal.PtrToStructure(marshaled.m_BasePointer, typeof(uint));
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
