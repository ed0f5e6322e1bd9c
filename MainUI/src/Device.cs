/*
 * Holds what one device tile shows: a name, a state and a machine id, plus the state text, colors
 * and icon worked out from the state. Both constructors upper-case the name and then call
 * UpdateValues, which fills in the derived values through Global.LoadString and Global.LoadImage.
 * Code that changes State later must call UpdateValues again, or the text, colors and icon keep
 * showing the old state.
 */
namespace MainUI
{
    using System;
    using System.Windows.Media;

    using BELVIVEL.Common;

    public class Device
    {
        public string Name
        {
            get;
            set;
        }

        public Brush NameTextColor
        {
            get;
            set;
        }

        public DeviceState State
        {
            get;
            set;
        }

        public string StateText
        {
            get;
            set;
        }

        public Brush StateTextColor
        {
            get;
            set;
        }

        public ImageSource Icon
        {
            get;
            set;
        }

        public string MachineId
        {
            get;
            set;
        }

        /// <summary>
        /// Builds an empty placeholder slot with state None and an empty machine id. The devices
        /// view treats an empty machine id as an "add device" slot.
        /// </summary>
        public Device() : this("", DeviceState.None, "")
        {
        }

        public Device(string name, DeviceState state, string machineId)
        {
            Name = name.ToUpper();
            State = state;
            MachineId = machineId;

            UpdateValues();
        }

        /// <summary>
        /// Both brushes are reset to dark gray first, so a state that sets only the state color
        /// still undoes an earlier Offline or Pending dimming of the name. State None never sets
        /// Icon, so a new placeholder keeps a null icon.
        /// </summary>
        public void UpdateValues()
        {
            NameTextColor = new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33));
            StateTextColor = new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33));
            switch (State)
            {
                case DeviceState.None:
                    StateText = Global.LoadString("IDS_ADD_DEVICE");
                    StateTextColor = new SolidColorBrush(Color.FromRgb(0x99, 0x99, 0x99));
                    break;

                case DeviceState.Online:
                    StateText = Global.LoadString("IDS_ONLINE");
                    StateTextColor = new SolidColorBrush(Color.FromRgb(0x13, 0x7E, 0x01));
                    Icon = Global.LoadImage("Images/DeviceOnline.png");
                    break;

                case DeviceState.Offline:
                    StateText = Global.LoadString("IDS_OFFLINE");
                    // The chained assignment gives the name and the state text the same gray
                    // brush, dimming the whole tile.
                    StateTextColor = NameTextColor = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66));
                    Icon = Global.LoadImage("Images/DeviceOffline.png");
                    break;

                case DeviceState.UpdateNeeded:
                    StateText = Global.LoadString("IDS_UPDATE_NEEDED");
                    StateTextColor = new SolidColorBrush(Color.FromRgb(0xFF, 0x48, 0x00));
                    Icon = Global.LoadImage("Images/DeviceOutOfDate.png");
                    break;

                case DeviceState.Pending:
                    StateText = Global.LoadString("IDS_PENDING");
                    StateTextColor = NameTextColor = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66));
                    Icon = Global.LoadImage("Images/DeviceOffline.png");
                    break;
            }
        }
    }
}
