/*
 * Loads three alert on/off states from the settings store, mirrors them on three toggle buttons,
 * tracks each click in fields, and writes all three back when Done is pressed. A stored 1 means
 * enabled and 2 disabled; zero is treated as unset. Close leaves the store as it was after
 * construction.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PCAnalyzerUI.Dialogs
{
    /// <summary>
    /// Lets the user switch the CPU, memory and disk alerts on or off.
    /// </summary>
    public partial class AlertToggleDialog : Window
    {
        /// <summary>
        /// Zero is kept free to mean that no value has been stored yet.
        /// </summary>
        private const uint AlertsEnabled = 1u;
        private const uint AlertsDisabled = 2u;

        private uint m_dwCpuAlertsToggleState;
        private uint m_dwMemoryAlertsToggleState;
        private uint m_dwIoAlertsToggleState;

        public AlertToggleDialog()
        {
            InitializeComponent();

            CPropMgrProxy settings = new CPropMgrProxy();
            settings.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1u);

            uint value = 0u;

            settings.GetDWORD("CpuAlertsEnabled", ref value);
            // A zero read is replaced at once by Disabled in the store, so a first opening
            // persists the default even if the dialog is then closed without Done.
            if (value == 0u)
            {
                settings.SetDWORD("CpuAlertsEnabled", AlertsDisabled);
                m_dwCpuAlertsToggleState = AlertsDisabled;
                toggle_Cpu.IsChecked = false;
            }
            else
            {
                // Any non-zero value is kept as read; only 1 checks the toggle, so 2 or another
                // number leaves it at its XAML state.
                m_dwCpuAlertsToggleState = value;
                if (value == AlertsEnabled)
                {
                    toggle_Cpu.IsChecked = true;
                }
            }

            settings.GetDWORD("MemoryAlertsEnabled", ref value);
            if (value == 0u)
            {
                settings.SetDWORD("MemoryAlertsEnabled", AlertsDisabled);
                m_dwMemoryAlertsToggleState = AlertsDisabled;
                toggle_mem.IsChecked = false;
            }
            else
            {
                m_dwMemoryAlertsToggleState = value;
                if (value == AlertsEnabled)
                {
                    toggle_mem.IsChecked = true;
                }
            }

            settings.GetDWORD("IoAlertsEnabled", ref value);
            if (value == 0u)
            {
                settings.SetDWORD("IoAlertsEnabled", AlertsDisabled);
                m_dwIoAlertsToggleState = AlertsDisabled;
                toggle_io.IsChecked = false;
            }
            else
            {
                m_dwIoAlertsToggleState = value;
                if (value == AlertsEnabled)
                {
                    toggle_io.IsChecked = true;
                }
            }

            // Releases the store during construction, so it is held only for the reads here and
            // the write in Done.
            settings.Dispose();
        }

        private void button_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void button_Done_Click(object sender, RoutedEventArgs e)
        {
            // Reopens the store the same way as the constructor and writes all three fields,
            // changed or not.
            CPropMgrProxy settings = new CPropMgrProxy();
            settings.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1u);
            settings.SetDWORD("CpuAlertsEnabled", m_dwCpuAlertsToggleState);
            settings.SetDWORD("MemoryAlertsEnabled", m_dwMemoryAlertsToggleState);
            settings.SetDWORD("IoAlertsEnabled", m_dwIoAlertsToggleState);
            settings.Dispose();
            Close();
        }

        private void toggle_Cpu_Click(object sender, RoutedEventArgs e)
        {
            // Clicks only update the field; nothing is written until Done.
            m_dwCpuAlertsToggleState = GetToggleState(sender);
        }

        private void toggle_mem_Click(object sender, RoutedEventArgs e)
        {
            m_dwMemoryAlertsToggleState = GetToggleState(sender);
        }

        private void toggle_io_Click(object sender, RoutedEventArgs e)
        {
            m_dwIoAlertsToggleState = GetToggleState(sender);
        }

        private static uint GetToggleState(object sender)
        {
            ToggleButton toggle = sender as ToggleButton;
            // An indeterminate (null) IsChecked counts as disabled.
            return toggle.IsChecked == true ? AlertsEnabled : AlertsDisabled;
        }
    }
}
