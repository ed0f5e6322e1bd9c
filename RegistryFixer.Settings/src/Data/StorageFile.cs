/*
 * Wraps a property-store proxy as a small named store of 32-bit values and booleans. The
 * constructors open the store and throw COMException on a failing HRESULT. The getters turn
 * failures into null or a caller's default, and the setters remove the name when given null.
 */
using System;
using System.Runtime.InteropServices;

namespace RegistryFixer.Settings.Data
{
    class StorageFile
    {
        public StorageFile(string strFile, string strKey, bool bUser = true)
        {
            // The proxy field initializer runs before this body, so the proxy already exists here.
            // bUser selects scope flag 0 when true and 1 when false.
            int hr = proxy.OpenEx(strFile, strKey, (uint)(bUser ? 0 : 1));
            if (0 > hr)
                throw new COMException("CPropMgrProxy::OpenEx failed", hr);
        }



        public StorageFile(string strKey, bool bUser = true)
        {
            int hr = proxy.Open(strKey, (uint)(bUser ? 0 : 1));
            if (0 > hr)
                throw new COMException("CPropMgrProxy::OpenEx failed", hr);
        }

        public UInt32? GetValue(string strKey)
        {
            UInt32 dwValue = 0;
            int hr = proxy.GetDWORD(strKey, ref dwValue);
            // Any failing HRESULT, such as one for a name that is not present, gives null.
            if (0 > hr)
                return null;

            return dwValue;
        }

        public UInt32 GetValue(string strKey, UInt32 dwDefault)
        {
            UInt32? dwValue = GetValue(strKey);
            return dwValue.HasValue ? dwValue.Value : dwDefault;
        }

        public bool? GetBool(string strKey)
        {
            UInt32? dwValue = GetValue(strKey);
            if (!dwValue.HasValue)
                return null;

            // Only 0 and 1 count as booleans. Any other stored number reads as null, so the
            // defaulting overload returns its default.
            switch (dwValue.Value)
            {
                case 0: return false;
                case 1: return true;
            }

            return null;
        }

        public bool GetBool(string strKey, bool bDefault)
        {
            bool? bValue = GetBool(strKey);
            return bValue.HasValue ? bValue.Value : bDefault;
        }

        public void SetValue(string strKey, UInt32? dwValue)
        {
            // Passing null removes the name, so a later GetValue for it returns null.
            if (dwValue.HasValue)
                proxy.SetDWORD(strKey, dwValue.Value);
            else
                proxy.RemoveName(strKey);
        }
        public void SetBool(string strKey, bool? bValue)
        {
            if (bValue.HasValue)
                proxy.SetDWORD(strKey, (uint)(bValue.Value ? 1 : 0));
            else
                proxy.RemoveName(strKey);
        }

        private CPropMgrProxy proxy = new CPropMgrProxy();
    }
}
