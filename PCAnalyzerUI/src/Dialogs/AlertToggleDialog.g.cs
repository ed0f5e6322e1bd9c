#pragma warning disable 1591

namespace PCAnalyzerUI.Dialogs {
    
    
    /// <summary>
    /// AlertToggleDialog
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class AlertToggleDialog : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 37 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
        internal System.Windows.Controls.TextBlock WindowTitle;
        
        #line default
        #line hidden
        
        
        #line 42 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
        internal System.Windows.Controls.Button button_Close;
        
        #line default
        #line hidden
        
        
        #line 64 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton toggle_Cpu;
        
        #line default
        #line hidden
        
        
        #line 82 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton toggle_mem;
        
        #line default
        #line hidden
        
        
        #line 100 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton toggle_io;
        
        #line default
        #line hidden
        
        
        #line 116 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
        internal System.Windows.Controls.Button button_Done;
        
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
            System.Uri resourceLocater = new System.Uri("/PCAnalyzerUI;component/dialogs/alerttoggledialog.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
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
            this.WindowTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 2:
            this.button_Close = ((System.Windows.Controls.Button)(target));
            
            #line 42 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
            this.button_Close.Click += new System.Windows.RoutedEventHandler(this.button_Close_Click);
            
            #line default
            #line hidden
            return;
            case 3:
            this.toggle_Cpu = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 64 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
            this.toggle_Cpu.Click += new System.Windows.RoutedEventHandler(this.toggle_Cpu_Click);
            
            #line default
            #line hidden
            return;
            case 4:
            this.toggle_mem = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 82 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
            this.toggle_mem.Click += new System.Windows.RoutedEventHandler(this.toggle_mem_Click);
            
            #line default
            #line hidden
            return;
            case 5:
            this.toggle_io = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 100 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
            this.toggle_io.Click += new System.Windows.RoutedEventHandler(this.toggle_io_Click);
            
            #line default
            #line hidden
            return;
            case 6:
            this.button_Done = ((System.Windows.Controls.Button)(target));
            
            #line 116 "..\..\..\..\Dialogs\AlertToggleDialog.xaml"
            this.button_Done.Click += new System.Windows.RoutedEventHandler(this.button_Done_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
