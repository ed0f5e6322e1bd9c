/*
 * Builds the drive list once, at construction, from the drives that are ready, named and not CD
 * drives. Each drive gets its bit mask and an initial selection, taken from a stored mask or, when
 * none is given, from whether the drive is fixed.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace RegistryFixer.Settings.Data
{
    // impletemted using http://msdn.microsoft.com/en-us/library/system.collections.objectmodel.observablecollection%28v=vs.95%29.aspx
    class Drives : ObservableCollection<Drive>
    {
        public Drives(UInt32? dwSelected = null)
        {
            foreach (DriveInfo oDriveInfo in DriveInfo.GetDrives())
            {
                if (!oDriveInfo.IsReady)
                    continue;

                if (String.IsNullOrEmpty(oDriveInfo.Name))
                    continue;

                if (DriveType.CDRom == oDriveInfo.DriveType)
                    continue;
                
                string strLabel = String.IsNullOrEmpty(oDriveInfo.VolumeLabel) ? Properties.Resources.IDS_LOCAL_DISK : oDriveInfo.VolumeLabel;

                char cLetter = Char.ToUpper(oDriveInfo.Name[0]);
                // The bit position is the letter's index plus one, so 'A' gives 0x2 and 'C' gives
                // 0x2 << 2 = 0x8.
                UInt32 dwMask = (0x2u) << (cLetter - 0x41);
                // With a stored mask, a drive is selected when its bit is set; with null, only
                // fixed drives start out selected.
                bool bSelected = dwSelected.HasValue ? dwMask == (dwMask & dwSelected.Value) : (DriveType.Fixed == oDriveInfo.DriveType);

                Drive p = new Drive(cLetter, strLabel, oDriveInfo.DriveType, dwMask, bSelected);
                Add(p);
            }
        }
    }
}
