/*
 * Wraps a native property manager that is created in the constructor and reached through the
 * unsafe pointer m_pPropMgr. Each public method forwards its arguments and returns the native
 * HRESULT, where a negative value means failure. Open is OpenEx with a null file.
 */
using System;
using System.Runtime.InteropServices;

// Members the callers use; each forwards to the property manager and returns its HRESULT.
// A failed Get leaves the ref value unchanged.
public partial class CPropMgrProxy
{
	/// <summary>
	/// The pointer returned by CPropertyManager.Create is owned by this object until
	/// DestroyPropertyManager hands it to Destroy.
	/// </summary>
	public CPropMgrProxy()
	{
		unsafe
		{
			m_pPropMgr = CPropertyManager.Create();
		}
	}

	public int Open(string strKey, uint nScope)
	{
		return OpenEx(null, strKey, nScope);
	}

	public unsafe int OpenEx(string strFile, string strKey, uint nScope)
	{
		return m_pPropMgr->Open(strFile, strKey, nScope);
	}

	public unsafe int GetDWORD(string strName, ref uint dwValue)
	{
		return m_pPropMgr->GetDWORD(strName, ref dwValue);
	}

	public unsafe int SetDWORD(string strName, uint dwValue)
	{
		return m_pPropMgr->SetDWORD(strName, dwValue);
	}

	public unsafe int GetString(string strName, ref string strValue)
	{
		return m_pPropMgr->GetString(strName, ref strValue);
	}

	public unsafe int SetString(string strName, string strValue)
	{
		return m_pPropMgr->SetString(strName, strValue);
	}

	/// <summary>
	/// nSize must be at least the marshaled size of T. The buffer is allocated with that size and
	/// filled by the native call, copied into tValue only when hr is non-negative, and freed in
	/// finally even if marshaling throws.
	/// </summary>
	public unsafe int GetStruct<T>(string strName, ref T tValue, uint nSize) where T : struct
	{
		IntPtr pBuffer = Marshal.AllocHGlobal((int)nSize);
		try
		{
			int hr = m_pPropMgr->GetStruct(strName, (byte*)pBuffer, nSize);
			if (hr >= 0)
				tValue = (T)Marshal.PtrToStructure(pBuffer, typeof(T));
			return hr;
		}
		finally
		{
			Marshal.FreeHGlobal(pBuffer);
		}
	}

	public unsafe int RemoveName(string strName)
	{
		return m_pPropMgr->RemoveName(strName);
	}

	unsafe void DestroyPropertyManager()
	{
		// The null check and the reset that follows make a second call do nothing.
		if (m_pPropMgr != null)
		{
			CPropertyManager.Destroy(m_pPropMgr);
			m_pPropMgr = null;
		}
	}
}

namespace PropMgrProxy
{
	// Lets `using PropMgrProxy;` and PropMgrProxy.CPropMgrProxy (PCAnalyzerUI) name the same class.
	public class CPropMgrProxy : global::CPropMgrProxy
	{
	}
}
