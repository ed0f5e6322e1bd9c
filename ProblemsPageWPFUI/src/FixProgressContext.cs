/*
 * Shared view model for the fix progress screen, holding two flags: whether fixing has finished
 * and whether the static wait bar is shown. Each setter raises PropertyChanged with the property
 * name so bindings refresh; the private constructor makes Instance the only object.
 */
using System.ComponentModel;

namespace ProblemsPageWPFUI
{
    public class FixProgressContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public static FixProgressContext Instance = new FixProgressContext();
        private FixProgressContext() { }


        bool m_bFixingFinished;
        bool m_bShowWaitBar;  // show static wait bar

        public bool FixingFinished
        {
            get { return m_bFixingFinished; }
            set
            {
                m_bFixingFinished = value;
                // Raised on every assignment, even when the value is unchanged, so re-setting true
                // still notifies listeners.
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("FixingFinished"));
            }
        }

        public bool ShowWaitBar
        {
            get { return m_bShowWaitBar; }
            set
            {
                m_bShowWaitBar = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowWaitBar"));
            }
        }

    }
}
