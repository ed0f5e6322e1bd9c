using System.Windows;
using System.Windows.Controls.Primitives;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// An on/off switch: a ToggleButton drawn as a track with a knob.
    /// </summary>
    public class LightSwitch : ToggleButton
    {
        static LightSwitch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LightSwitch), new FrameworkPropertyMetadata(typeof(LightSwitch)));
        }
    }
}
