/*
 * Wraps the COM tweak engine. The constructor opens the tweak database file beside the executable
 * through the native DBHelper calls, hands the data stream to the COM TweakManager as XML, and
 * then closes the handle. Callers walk groups and tweaks by index and get each tweak back as an
 * untyped COM object. They pass that object to the helpers here, which branch on its concrete type
 * to read names, descriptions, values and OS support, or to apply new settings. The OS version and
 * platform strings are computed once and then cached in fields.
 */
using TWEAKENGINELib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SystemTweakUI.Classes
{
    public class ManagedTweakEngine
    {
        /// <summary>
        /// Created before the database is read, so it exists even when loading fails.
        /// </summary>
        private TWEAKENGINELib.TweakManager m_tweakManager;

        #region DB API
        /// <summary>
        /// Call order is GetDBHandle, then GetDBData, then CloseDBHandle; a zero handle means the
        /// open failed.
        /// </summary>
        [DllImport("DBHelper.dll")]
        private static extern IntPtr GetDBHandle([MarshalAs(UnmanagedType.LPTStr)] string strFile, [MarshalAs(UnmanagedType.LPTStr)] string strStream);
        [DllImport("DBHelper.dll")]
        private static extern IStream GetDBData(IntPtr dbHandle);
        [DllImport("DBHelper.dll")]
        private static extern void CloseDBHandle(IntPtr dbHandle);
        #endregion

        /// <summary>
        /// Cache for GetOSVersion; null means not yet computed.
        /// </summary>
        private string _GetOSVersion = null;
        public string GetOSVersion()
        {
            if(_GetOSVersion!=null)
                return _GetOSVersion;

            Version ver = Environment.OSVersion.Version;
            // Major 5 or lower maps to XP, 6.0 to Vista and 6.1 to Win7; every other version, for
            // example 6.2, falls to the last branch and maps to Win8.
            if (ver.Major <= 5)
            {
                Trace.TraceInformation("OS = XP");
                _GetOSVersion = "XP";
            }
            else if (ver.Major == 6 && ver.Minor == 0)
            {
                Trace.TraceInformation("OS = Vista");
                _GetOSVersion = "Vista";
            }
            else if (ver.Major == 6 && ver.Minor == 1)
            {
                Trace.TraceInformation("OS = Win7");
                _GetOSVersion = "Win7";
            }
            else
            {
                Trace.TraceInformation("OS = Win8");
                _GetOSVersion = "Win8";
            }
            return _GetOSVersion;
        }

        private string _GetPlatform = null;
        public string GetPlatform()
        {
            if(_GetPlatform!=null)
                return _GetPlatform;

            if (Environment.Is64BitOperatingSystem)
            {
                Trace.TraceInformation("Platform = x64");
                // The returned string is "64" or "32", not the text written to the trace.
                _GetPlatform = "64";
            }
            else
            {
                Trace.TraceInformation("Platform = 32");
                _GetPlatform = "32";
            }
            return _GetPlatform;
        }

        public ManagedTweakEngine(string xmlPath)
        {
            m_tweakManager = new TWEAKENGINELib.TweakManager();
            // The database file name is fixed and resolved against the application base directory;
            // xmlPath goes in as the stream argument.
            string dbPath = AppDomain.CurrentDomain.BaseDirectory + "WindowsTweak.aqdb";
            IntPtr dbHandle = GetDBHandle(dbPath, xmlPath);
            if (dbHandle == IntPtr.Zero)
            {
                Trace.TraceError("Unable to load the tweak database: " + dbPath);
                // Returns early without adding any XML to the manager.
                return;
            }

            IStream stream = GetDBData(dbHandle);
            // The handle is closed only after AddXML has taken the stream.
            m_tweakManager.AddXML(stream);
            CloseDBHandle(dbHandle);
        }

        public Group GetGroup(int groupIndex)
        {
            Group group = null;
            m_tweakManager.GetGroup(groupIndex, out group);
            return group;
        }

        public string GetGroupName(int groupIndex)
        {
            Group group = GetGroup(groupIndex);
            return group.GetName();
        }

        public int GetGroupCount()
        {
            return m_tweakManager.GetGroupCount();
        }

        public int GetTweakCount(int groupIndex)
        {
            return GetGroup(groupIndex).GetTweakCount();
        }

        /// <summary>
        /// The result is an untyped COM object; pass it to the helpers below, which branch on its
        /// concrete type.
        /// </summary>
        public object GetTweak(int groupIndex, int tweakIndex)
        {
            object obj = null;
            GetGroup(groupIndex).GetTweak(tweakIndex, out obj);
            return obj;
        }

        /// <summary>
        /// TweakSetFolder maps to SetPath; an object of none of the four types, null included, is
        /// reported as CheckBox.
        /// </summary>
        public TweakType GetTweakType(object tweak)
        {
            if (tweak is TweakCheckBox)
                return TweakType.CheckBox;

            if (tweak is TweakComboBox)
                return TweakType.ComboBox;

            if (tweak is TweakSetFolder)
                return TweakType.SetPath;

            if (tweak is TweakCustom)
                return TweakType.Custom;

            return TweakType.CheckBox;
        }

        /// <summary>
        /// Returns null for an object of none of the four types, and GetTweakShortDesc does the
        /// same.
        /// </summary>
        public string GetTweakName(object tweak)
        {
            if (tweak is TweakCheckBox)
                return (tweak as TweakCheckBox).GetName();

            if (tweak is TweakComboBox)
                return (tweak as TweakComboBox).GetName();

            if (tweak is TweakSetFolder)
                return (tweak as TweakSetFolder).GetName();

            if (tweak is TweakCustom)
                return (tweak as TweakCustom).GetName();

            return null;
        }

        public string GetTweakShortDesc(object tweak)
        {
            if (tweak is TweakCheckBox)
                return (tweak as TweakCheckBox).GetDesc();

            if (tweak is TweakComboBox)
                return (tweak as TweakComboBox).GetDesc();

            if (tweak is TweakSetFolder)
                return (tweak as TweakSetFolder).GetDesc();

            if (tweak is TweakCustom)
                return (tweak as TweakCustom).GetDesc();

            return null;
        }


        /// <summary>
        /// A check box gives the enabled text when IsEnabled returns above zero and the disabled
        /// text otherwise; a combo box gives the text of its selected item; a folder tweak gives
        /// its path; a custom tweak gives its button text.
        /// </summary>
        public string GetTweakValue(object tweak)
        {
            if (tweak is TweakCheckBox)
            {
                if ((tweak as TweakCheckBox).IsEnabled() > 0)
                    return Properties.Resources.IDS_Enabled;
                else
                    return Properties.Resources.IDS_Disabled;
            }

            if (tweak is TweakComboBox)
            {
                TweakComboBox cbTweak = tweak as TweakComboBox;
                int nSelectedIndex = cbTweak.GetSelItem();
                return cbTweak.GetComboItem(nSelectedIndex);
            }

            if (tweak is TweakSetFolder)
                return (tweak as TweakSetFolder).GetFolder();

            if (tweak is TweakCustom)
                return (tweak as TweakCustom).GetButtonText();

            return null;
        }


        #region ComboBox

        /// <summary>
        /// Gives an empty list for anything other than a combo box tweak; items are read in index
        /// order from 0 to count minus 1.
        /// </summary>
        public List<string> GetComboItems(object tweak)
        {
            List<string> items = new List<string>();

            if (tweak is TweakComboBox)
            {
                TweakComboBox cbTweak = tweak as TweakComboBox;
                int nItemCount = cbTweak.GetComboItemCount();
                for (int i = 0; i < nItemCount; i++)
                {
                    items.Add(cbTweak.GetComboItem(i));
                }
            }

            return items;
        }

        public void EnableCheckBoxTweak(object tweak, int enable)
        {
            TweakCheckBox cbTweak = tweak as TweakCheckBox;
            cbTweak.Enable(enable);
        }

        /// <summary>
        /// itemIndex is a position in the list GetComboItems returns, since both use the engine's
        /// item indexes.
        /// </summary>
        public void SetComboBoxTweakValue(object tweak, int itemIndex)
        {
            ITweakComboBox cbTweak = tweak as ITweakComboBox;
            cbTweak.SetSelItem(itemIndex);
        }

        #endregion

        public void SetTweakPath(object tweak, string path)
        {
            TweakSetFolder pathTweak = tweak as TweakSetFolder;
            pathTweak.SetFolder(path);
        }

        public void GetCustomTweakPath(object tweak)
        {

        }


        public string GetCustomButtonText(object tweak)
        {
            TweakCustom customTweak = tweak as TweakCustom;
            return customTweak.GetButtonText();
        }

        public void ShowCustomUI(object tweak)
        {
            TweakCustom customTweak = tweak as TweakCustom;
            // The custom UI is always shown at position 0, 0.
            customTweak.ShowUI(0, 0);
        }

        public void CancelCustomTweak(object tweak)
        {
        }

        public void ApplyCustomUI(object tweak)
        {
        }

        /// <summary>
        /// The engine's int result counts as supported only when it is above zero; an object of
        /// none of the four types is unsupported.
        /// </summary>
        public bool IsSupportedOS(object tweak, string os, string platform)
        {
            if (tweak is TweakCheckBox)
            {
                if ((tweak as ITweakCheckBox).IsSupportedOS(os, platform) <= 0)
                    return false;
                else
                    return true;
            }

            if (tweak is TweakComboBox)
            {
                if ((tweak as ITweakComboBox).IsSupportedOS(os, platform) <= 0)
                    return false;
                else
                    return true;
            }

            if (tweak is TweakSetFolder)
            {
                if ((tweak as ITweakSetFolder).IsSupportedOS(os, platform) <= 0)
                    return false;
                else
                    return true;
            }

            if (tweak is TweakCustom)
            {
                if ((tweak as ITweakCustom).IsSupportedOS(os, platform) <= 0)
                    return false;
                else
                    return true;
            }

            return false;
        }
    }
}
