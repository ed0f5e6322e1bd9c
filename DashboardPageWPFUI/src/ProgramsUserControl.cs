/*
 * Switches between the startup and running program panels with two toggle buttons that act as a
 * pair, with one checked at a time. The Checked handlers set the two Visibility properties, raise
 * PropertyChanged for them, record the chosen button in m_SelectedButton and uncheck the other
 * through ToggleSelectedButton. The Unchecked handlers re-check the selected button, so clicking
 * it again can't leave both buttons off. On load the startup button is checked and the startup
 * panel's data is requested; running data is requested each time its button becomes selected.
 */
namespace DashboardPageWPFUI.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using System.ComponentModel;
    /// <summary>
    /// Interaction logic for ProgramsUserControl.xaml
    /// </summary>
    public partial class ProgramsUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String i_strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }

        /// <summary>
        /// Hidden keeps a panel's layout space while it is not shown; the Checked handlers swap
        /// these two values.
        /// </summary>
        public Visibility ProgramsStartup_Visibility { get; private set; }
        public Visibility ProgramsRunning_Visibility { get; private set; }
      
        ToggleButton m_SelectedButton;

        public String m_Prop_Test_string { get{return "Alpha";} private set{} }

        public ProgramsUserControl()
        {
            // Set before InitializeComponent so the values are already in place when the XAML's
            // bindings first read them.
            this.ProgramsRunning_Visibility = Visibility.Hidden;
            this.ProgramsStartup_Visibility = Visibility.Visible;
            this.InitializeComponent();
        }

        private void OnInitialized(object sender, EventArgs e)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //Default setting of the buttons
            Running_ToggleButton.IsChecked = false;
            // On the first load, checking Startup fires its Checked handler, which selects it.
            // When Startup is already checked, no event fires and the selection stays as it is.
            Startup_ToggleButton.IsChecked = true;

            if(ProgramsStartupUserControl_Name != null)
            {
                ProgramsStartupUserControl_Name.UpdateData();
            }
        }

        public void Refresh()
        {
        }

        public void UpdateStartupProgramsData()
        {
            ProgramsStartupUserControl_Name.UpdateData();
        }

        public void UpdateRunningProgramsData()
        {
            ProgramsRunningUserControl_Name.UpdateData();
        }

        private void Startup_ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton selectedToggleButton = sender as ToggleButton;

            // Returns when the sender is already the selected button, so the panels are not
            // switched again.
            if (selectedToggleButton == m_SelectedButton)
                return;

            this.ProgramsRunning_Visibility = Visibility.Hidden;
            this.ProgramsStartup_Visibility = Visibility.Visible;

            this.NotifyPropertyChanged("ProgramsRunning_Visibility");
            this.NotifyPropertyChanged("ProgramsStartup_Visibility");

            ToggleSelectedButton(selectedToggleButton);
            m_SelectedButton = Startup_ToggleButton;
            return;
        }

        private void Startup_ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton selectedToggleButton = sender as ToggleButton;
            // If the user unchecks the selected button, it is checked again. When
            // ToggleSelectedButton unchecks the old button, m_SelectedButton already names the new
            // one, so the old button stays unchecked.
            if (selectedToggleButton == m_SelectedButton)
            {
                selectedToggleButton.IsChecked = true;
            }
            else
            {
                selectedToggleButton.IsChecked = false;
            }
        }

        private void Running_ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton selectedToggleButton = sender as ToggleButton;

            if (selectedToggleButton == m_SelectedButton)
                return;

            this.ProgramsStartup_Visibility = Visibility.Hidden;
            this.ProgramsRunning_Visibility = Visibility.Visible;

            this.NotifyPropertyChanged("ProgramsStartup_Visibility");
            this.NotifyPropertyChanged("ProgramsRunning_Visibility");

            ToggleSelectedButton(selectedToggleButton);
            m_SelectedButton = Running_ToggleButton;

            this.ProgramsRunningUserControl_Name.UpdateData();
            return;
        }

        private void Running_ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton selectedToggleButton = sender as ToggleButton;
            if (selectedToggleButton == m_SelectedButton)
            {
                selectedToggleButton.IsChecked = true;
            }
            else
            {
                selectedToggleButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Updates m_SelectedButton before unchecking the previous button, so that button's
        /// Unchecked handler does not re-check it. On the first selection m_SelectedButton is null
        /// and nothing is unchecked.
        /// </summary>
        private void ToggleSelectedButton(ToggleButton toggle)
        {
            if (m_SelectedButton != null)
            {
                ToggleButton currentlyCheckedToggleButton = m_SelectedButton;
                m_SelectedButton = toggle;
                currentlyCheckedToggleButton.IsChecked = false;
            }
        }
    }
}
