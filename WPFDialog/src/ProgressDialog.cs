/*
 * A WPF progress window whose caption strings, file name and two progress values are properties
 * that raise PropertyChanged, so XAML bindings can refresh. Native code passes a function pointer
 * and a wait handle to SetCallBack, which turns the pointer into the OnClosing delegate. When the
 * button is clicked, that delegate is told whether overall progress reached 100, and then the
 * window closes. When overall progress becomes exactly 100, the button's label switches to
 * IDS_DONE.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

//A Simple Progress Dialog Class

namespace WPFDialog
{
    public partial class ProgressDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Win32 message and ShowWindow command codes, kept next to the native declarations.
        /// </summary>
        private const int WM_ACTIVATEAPP = 0x001C;
        private const int SW_MINIMIZE = 6;
        private const int SW_RESTORE = 9;
        private int m_nOverallProgressValue;
        /// <summary>
        /// The owner window handle, captured in SetCallBack. It stays zero if no owner was set.
        /// </summary>
        private IntPtr parent;
        /// <summary>
        /// An opaque handle that is handed back, unchanged, to the OnClosing callback.
        /// </summary>
        private IntPtr _waitHandle;

        /// <summary>
        /// StdCall makes the delegate match the native function pointer that
        /// GetDelegateForFunctionPointer wraps.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
         public delegate void OnClosingHandler(int dialogResult, IntPtr waitHandle);
         /// <summary>
         /// Null until SetCallBack runs, so DoneButton_Click checks it before invoking.
         /// </summary>
         public OnClosingHandler OnClosing;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressDialog()
		{
			// Loads the XAML and creates DoneButton. The other constructor chains here first so
			// that its property sets run after the bindings exist.
			this.InitializeComponent();
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strTitle">title to display in the caption</param>
        public ProgressDialog(string strTitle, string strCurrent, string strOverall, string strCancel, string strDone) : this()
        {
            // Assigning through the properties raises PropertyChanged for each string.
            IDS_TITLE = strTitle;
            IDS_CURRENT = strCurrent;
            IDS_OVERALL = strOverall;
            IDS_CANCEL = strCancel;
            IDS_DONE = strDone;
        }

        private string m_IDS_TITLE;
        public string IDS_TITLE
        {
            get { return m_IDS_TITLE; }
            set
            {
                // The equality check suppresses repeat notifications. If a null is assigned while
                // the value is still null, the setter also returns early.
                if (m_IDS_TITLE == value) return;
                m_IDS_TITLE = value;
                this.OnPropertyChanged("IDS_TITLE");
            }
        }

        private string m_IDS_CURRENT;
        public string IDS_CURRENT
        {
            get { return m_IDS_CURRENT; }
            set
            {
                if (m_IDS_CURRENT == value) return;
                m_IDS_CURRENT = value;
                this.OnPropertyChanged("IDS_CURRENT");
            }
        }

        private string m_IDS_OVERALL;
        public string IDS_OVERALL
        {
            get { return m_IDS_OVERALL; }
            set
            {
                if (m_IDS_OVERALL == value) return;
                m_IDS_OVERALL = value;
                this.OnPropertyChanged("IDS_OVERALL");
            }
        }

        private string m_IDS_CANCEL;
        public string IDS_CANCEL
        {
            get { return m_IDS_CANCEL; }
            set
            {
                if (m_IDS_CANCEL == value) return;
                m_IDS_CANCEL = value;
                this.OnPropertyChanged("IDS_CANCEL");
            }
        }

        private string m_IDS_DONE;
        public string IDS_DONE
        {
            get { return m_IDS_DONE; }
            set
            {
                if (m_IDS_DONE == value) return;
                m_IDS_DONE = value;
                this.OnPropertyChanged("IDS_DONE");
            }
        }

        private string m_FileName;
        public string FileName
        {
            get { return m_FileName; }
            set
            {
                if (m_FileName == value) return;
                m_FileName = value;
                this.OnPropertyChanged("FileName");
            }
        }

        private int m_CurrentProgressValue;
        public int CurrentProgressValue
        {
            get { return m_CurrentProgressValue; }
            set
            {
                if (m_CurrentProgressValue == value) return;
                m_CurrentProgressValue = value;
                this.OnPropertyChanged("CurrentProgressValue");
            }
        }

        public int OverallProgressValue
        {
            get { return m_nOverallProgressValue; }
            set 
            {
                if (m_nOverallProgressValue == value) return;
                m_nOverallProgressValue = value;
                this.OnPropertyChanged("OverallProgressValue");

                // Only an exact match triggers this. A jump from 99 to 101 never relabels the
                // button, because values are not clamped.
                if (100 == m_nOverallProgressValue)
                {

                    // BeginInvoke queues the update on the button's dispatcher, so the setter may
                    // be called from a worker thread. The label changes later, asynchronously.
                    this.DoneButton.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.DoneButton.Content = this.IDS_DONE;
                    }));
                }
            }
        }

        public void CloseWindow()
        {
            Close();
        }
        
        public void SetCallBack(IntPtr callback, IntPtr waitHanle)
        {
            // Owner gives the HWND of the native owner window.
            WindowInteropHelper h = new WindowInteropHelper(this);
            parent = h.Owner;

            this._waitHandle = waitHanle;

            // The native function must stay callable for as long as OnClosing may be invoked.
            OnClosing = Marshal.GetDelegateForFunctionPointer(callback, typeof(OnClosingHandler)) as OnClosingHandler;
        }

        private void DoneButton_Click(object sender, RoutedEventArgs e)
        {
            if ( OnClosing != null )
            {
                // The callback is told 1 when the button is clicked before completion, for example
                // at 40, and 0 at 100 or above. It runs before Close.
                OnClosing(100 > OverallProgressValue ? 1 : 0, this._waitHandle);
            }
            Close();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, which this event guarantees.
            this.DragMove();
        }

        // The Minimize button has been clicked.
        private void Minimize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
