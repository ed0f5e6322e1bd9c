using System;
using System.Runtime.InteropServices;

class CMarshaledStruct<T>
{
	IntPtr m_BasePointer;

	unsafe public static implicit operator byte*(CMarshaledStruct<T> m_pPtr)
	{
		return (byte*)m_pPtr.m_BasePointer.ToPointer();
	}

	/// <summary>
	/// Reads a fresh copy of T from the unmanaged buffer.
	/// </summary>
	public static implicit operator T(CMarshaledStruct<T> m_pPtr)
	{
		T o = default(T);
		o = (T)Marshal.PtrToStructure(m_pPtr.m_BasePointer, o.GetType());
		
		return o;
	}
}
