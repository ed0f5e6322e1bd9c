#pragma warning disable 1591

namespace PCAnalyzerUI {
    
    
    /// <summary>
    /// SummaryControl
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class SummaryControl : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        
        #line 46 "..\..\..\Controls\SummaryControl.xaml"
        internal PCAnalyzerUI.CpuUsageChart chartUsage;
        
        #line default
        #line hidden
        
        
        #line 65 "..\..\..\Controls\SummaryControl.xaml"
        internal System.Windows.Controls.TextBlock sessionSummary;
        
        #line default
        #line hidden
        
        
        #line 68 "..\..\..\Controls\SummaryControl.xaml"
        internal System.Windows.Controls.TextBlock dateTime;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PCAnalyzerUI;component/controls/summarycontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Controls\SummaryControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 46 "..\..\..\Controls\SummaryControl.xaml"
            this.chartUsage = ((PCAnalyzerUI.CpuUsageChart)(target));
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 65 "..\..\..\Controls\SummaryControl.xaml"
            this.sessionSummary = ((System.Windows.Controls.TextBlock)(target));
            
            #line default
            #line hidden
            return;
            case 3:
            
            #line 68 "..\..\..\Controls\SummaryControl.xaml"
            this.dateTime = ((System.Windows.Controls.TextBlock)(target));
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
