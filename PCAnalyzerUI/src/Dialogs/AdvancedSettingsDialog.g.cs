#pragma warning disable 1591

namespace PCAnalyzerUI.Dialogs {
    
    
    /// <summary>
    /// AdvancedSettingsDialog
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class AdvancedSettingsDialog : BELVIVEL.Controls.CustomWindow, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 36 "..\..\..\..\Dialogs\AdvancedSettingsDialog.xaml"
        internal BELVIVEL.Controls.WizardBar wizardBar;
        
        #line default
        #line hidden
        
        
        #line 54 "..\..\..\..\Dialogs\AdvancedSettingsDialog.xaml"
        internal System.Windows.Controls.DataGrid dataGridMain;
        
        #line default
        #line hidden
        
        
        #line 113 "..\..\..\..\Dialogs\AdvancedSettingsDialog.xaml"
        internal System.Windows.Controls.DockPanel contentContainer;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PCAnalyzerUI;component/dialogs/advancedsettingsdialog.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Dialogs\AdvancedSettingsDialog.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 31 "..\..\..\..\Dialogs\AdvancedSettingsDialog.xaml"
            ((PCAnalyzerUI.Dialogs.AdvancedSettingsDialog)(target)).Loaded += new System.Windows.RoutedEventHandler(this.CustomWindow_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.wizardBar = ((BELVIVEL.Controls.WizardBar)(target));
            
            #line 36 "..\..\..\..\Dialogs\AdvancedSettingsDialog.xaml"
            this.wizardBar.WizardButton += new System.Windows.RoutedEventHandler(this.wizardBar_WizardButton);
            
            #line default
            #line hidden
            return;
            case 3:
            this.dataGridMain = ((System.Windows.Controls.DataGrid)(target));
            return;
            case 5:
            this.contentContainer = ((System.Windows.Controls.DockPanel)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 4:
            
            #line 62 "..\..\..\..\Dialogs\AdvancedSettingsDialog.xaml"
            ((System.Windows.Controls.DataGrid)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.dataGridSub_SelectionChanged);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
