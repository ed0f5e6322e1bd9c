/*
 * Exposes an unmanaged block as a byte pointer and turns its bytes back into a T by marshaling.
 */
using System;
using System.Runtime.InteropServices;

class CMarshaledStruct<T>
{
	IntPtr m_BasePointer;

	unsafe public static implicit operator byte*(CMarshaledStruct<T> marshaled)
	{
		return (byte*)marshaled.m_BasePointer.ToPointer();
	}

	public static implicit operator T(CMarshaledStruct<T> marshaled)
	{
		T o = default(T);
		// GetType needs a non-null instance, so T is expected to be a value type.
		o = (T)Marshal.PtrToStructure(marshaled.m_BasePointer, o.GetType());
		
		return o;
	}
}
