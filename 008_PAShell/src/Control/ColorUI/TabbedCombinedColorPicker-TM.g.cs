#pragma warning disable 1591

namespace PAShell.Control.ColorUI {
    
    
    /// <summary>
    /// TabbedCombinedColorPicker
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class TabbedCombinedColorPicker : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 67 "..\..\..\..\Control\ColorUI\TabbedCombinedColorPicker.xaml"
        internal PAShell.Control.ColorUI.ColorPicker picker;
        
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
            System.Uri resourceLocater = new System.Uri("/PrintArtist;component/control/colorui/tabbedcombinedcolorpicker.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Control\ColorUI\TabbedCombinedColorPicker.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 76 "..\..\..\..\Control\ColorUI\TabbedCombinedColorPicker.xaml"
            ((System.Windows.Controls.ListBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.StandardColor_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 119 "..\..\..\..\Control\ColorUI\TabbedCombinedColorPicker.xaml"
            ((System.Windows.Controls.ListBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.StandardColor_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 3:
            
            #line 163 "..\..\..\..\Control\ColorUI\TabbedCombinedColorPicker.xaml"
            ((System.Windows.Controls.ListBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.StandardColor_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 4:
            
            #line 237 "..\..\..\..\Control\ColorUI\TabbedCombinedColorPicker.xaml"
            ((System.Windows.Controls.ListBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.StandardColor_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 5:
            this.picker = ((PAShell.Control.ColorUI.ColorPicker)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
