/*
 * Wraps a ToolHost in a XAML view and exposes its operations through the tool UI interfaces,
 * forwarding each call to the inner ToolHost1. It mirrors the inner host's ToolLoaded by listening
 * to its PropertyChanged, and passes wizard button clicks from the view to TriggerButton. Dispose
 * unloads the tool with force.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;
using BELVIVEL.Common;

namespace WPFToolHost
{
	/// <summary>
	/// Interaction logic for ToolHostEx.xaml
	/// </summary>
	public partial class ToolHostEx : IDisposable, INotifyPropertyChanged, IToolUI2, IToolUI, IToolUI3
	{
		#region Constructors
		public ToolHostEx()
		{
			InitializeComponent();

			// The subscription comes before any load, so the mirrored ToolLoaded sees every later
			// change.
			ToolHost1.PropertyChanged += OnPropertyChanged;
		}

		public ToolHostEx(string strToolCmd)
			: this()
		{
			// The result is ignored. Without a window handle, ToolHost only stores the command and
			// sends it on its own Loaded event.
			ToolHost1.LoadTool(strToolCmd);
		}
		#endregion
		#region Event Handlers

		private void OnWizardButton(object sender, RoutedEventArgs e)
		{
            var oEventArgs = e as BELVIVEL.Controls.WizardButtonEventArgs;
            ToolHost1.TriggerButton(oEventArgs.Button);
		}
		#endregion 
        #region Methods

        public bool LoadTool(string strToolCmd)
        {
            return ToolHost1.LoadTool(strToolCmd);
        }

        public bool UnloadTool(bool bForce)
        {
            return ToolHost1.UnloadTool(bForce);
        }

        public void Refresh()
        {
            ToolHost1.Refresh();
        }

        public void TriggerButton(BELVIVEL.Controls.BUTTONS eButton)
        {
            ToolHost1.TriggerButton(eButton);
        }

        public void TriggerButton(uint eButton)
        {
            // The assert only reports undefined values; the cast still runs, and ToolHost then
            // throws for anything it does not map. Values above int.MaxValue become negative in
            // the int cast.
            Trace.Assert(Enum.IsDefined(typeof(BELVIVEL.Controls.BUTTONS), (int)eButton));
            TriggerButton((BELVIVEL.Controls.BUTTONS)eButton);
        }
		#endregion

		#region INotifyPropertyChanged Members

		public bool ToolLoaded
		{
			get
			{
				return m_bToolLoaded;
			}
			private set
			{
				if (m_bToolLoaded == value)
					return;
				m_bToolLoaded = value;
				OnPropertyChanged("ToolLoaded");
			}
		}
		private bool m_bToolLoaded;

		public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ToolLoaded is mirrored; other property changes from the inner host are ignored.
            switch (e.PropertyName)
            {
                case "ToolLoaded":
                    // The sender is ToolHost1, the only object this handler is attached to.
                    ToolLoaded = (sender as ToolHost).ToolLoaded;
                    break;
            }
        }

		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

        #region IDisposable Members

        /// <summary>
        /// Forced, so disposal never leaves a tool loaded by the tool's own
        /// choice.
        /// </summary>
        public void Dispose()
        {
            UnloadTool(true);
        }

        #endregion
    }
}
