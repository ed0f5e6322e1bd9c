/*
 * Prompt page shown before web-files cleaning. On load, outside the designer, it turns on the
 * WebFilesCleaner tab toggle, fills the prompt with a warning about running browsers and sets the
 * wizard bar. On unload it switches the bar to the finish layout. The warning is built from the
 * installed Firefox and Chrome sections in the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELVIVEL.Controls;
using SOLLATRA.Data;
using System.ComponentModel;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for WebFilesPrompt.xaml
    /// </summary>
    public partial class WebFilesPrompt : UserControl
    {
        public WebFilesPrompt()
        {
            InitializeComponent();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            MainControl.SollatraMainControl.SetTabToggleButtonStatus("WebFilesCleaner", true);
            textPrompt.Text = CheckBrowserIsRunning();
            MainControl.SollatraMainControl.SetWizardBar(BUTTONS.ALLBACK_NEXT_CANCEL);


        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            MainControl.SollatraMainControl.SetWizardBar(BUTTONS.ALLBACK_NEXT_FINISH_CHECKMARK);
        }

        private string CheckBrowserIsRunning()
        {
            // Only installed sections count. If a browser index appears more than once, the last
            // installed section's IsRunning wins.
            bool ff = false, ch = false;
            foreach (BrowserSection section in WebFilesViewModel.WebFilesVM.BrowserSections)
            {
                if (section.Index == WebFilesViewModel.BrowserIndex.FIREFOX && section.IsInstalled)
                {
                    ff = section.IsRunning;
                }
                else if (section.Index == WebFilesViewModel.BrowserIndex.CHROME && section.IsInstalled)
                {
                    ch = section.IsRunning;
                }
            }
            // Example: Firefox running and Chrome not gives "Firefox", which fills every {0} in
            // the message. With neither running, the prompt text is empty.
            if (ff || ch)
            {
                string browser = null;
                if (ff && ch != false)
                {
                    browser = "Firefox and Chrome";
                }
                else if (ff)
                {
                    browser = "Firefox";
                }
                else if (ch)
                {
                    browser = "Chrome";
                }
                else
                {
                    return "";
                }
                var prompt = string.Format("We have detected {0} currently running on your system. " +
"In order to correctly detect and clean {0} items, {0} must be shut down " +
"before proceeding.\n\nIf your choose to proceed without shutting {0} down, " +
"only other browser(s) items will be displayed.", browser); ;
                return prompt;
            }
            else
            {
                return "";
            }

        }
    }
}
