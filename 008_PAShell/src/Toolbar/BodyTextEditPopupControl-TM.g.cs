#pragma warning disable 1591

namespace PAShell.Toolbar {
    
    
    /// <summary>
    /// BodyTextPopupControl
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class BodyTextPopupControl : PAShell.Toolbar.EditToolbar, System.Windows.Markup.IComponentConnector {
        
        
        #line 35 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal PAShell.Toolbar.BodyTextPopupControl UserControl;
        
        #line default
        #line hidden
        
        
        #line 40 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Grid LayoutRoot;
        
        #line default
        #line hidden
        
        
        #line 42 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal PAShell.Control.FontNameCommandControl cbName;
        
        #line default
        #line hidden
        
        
        #line 63 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal PAShell.Control.FontSizeControl cbFontSize;
        
        #line default
        #line hidden
        
        
        #line 76 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.CheckBox Chk_Bold;
        
        #line default
        #line hidden
        
        
        #line 96 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.CheckBox Chk_Italic;
        
        #line default
        #line hidden
        
        
        #line 116 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.CheckBox Chk_Underscore;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.CheckBox Btn_Align;
        
        #line default
        #line hidden
        
        
        #line 142 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Primitives.Popup alignPopup;
        
        #line default
        #line hidden
        
        
        #line 143 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.ListBox List_VertAlign;
        
        #line default
        #line hidden
        
        
        #line 167 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.ListBox List_HoriAlign;
        
        #line default
        #line hidden
        
        
        #line 195 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal PAShell.Toolbar.ColorEditToolbar _colorEditToolbar;
        
        #line default
        #line hidden
        
        
        #line 218 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal PAShell.Toolbar.ShapeEditControl _colorProfileToolbar;
        
        #line default
        #line hidden
        
        
        #line 231 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.CheckBox BTN_Char_Frame;
        
        #line default
        #line hidden
        
        
        #line 238 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Primitives.Popup _charFramePopup;
        
        #line default
        #line hidden
        
        
        #line 247 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.TextBox tbxLeft;
        
        #line default
        #line hidden
        
        
        #line 250 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Slider spinLeft;
        
        #line default
        #line hidden
        
        
        #line 269 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.TextBox tbxRight;
        
        #line default
        #line hidden
        
        
        #line 272 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Slider spinRight;
        
        #line default
        #line hidden
        
        
        #line 291 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.TextBox tbxTop;
        
        #line default
        #line hidden
        
        
        #line 294 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Slider spinTop;
        
        #line default
        #line hidden
        
        
        #line 313 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.TextBox tbxBottom;
        
        #line default
        #line hidden
        
        
        #line 316 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Slider spinBottom;
        
        #line default
        #line hidden
        
        
        #line 333 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Button BTN_Sp_Chars;
        
        #line default
        #line hidden
        
        
        #line 343 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Button BTN_Link_body_text;
        
        #line default
        #line hidden
        
        
        #line 348 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal System.Windows.Controls.Menu menuRotate;
        
        #line default
        #line hidden
        
        
        #line 353 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
        internal PAShell.Toolbar.ObjectControl _objectControl;
        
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
            System.Uri resourceLocater = new System.Uri("/PrintArtist;component/toolbar/bodytexteditpopupcontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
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
            this.UserControl = ((PAShell.Toolbar.BodyTextPopupControl)(target));
            return;
            case 2:
            this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.cbName = ((PAShell.Control.FontNameCommandControl)(target));
            return;
            case 4:
            this.cbFontSize = ((PAShell.Control.FontSizeControl)(target));
            return;
            case 5:
            this.Chk_Bold = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 6:
            this.Chk_Italic = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 7:
            this.Chk_Underscore = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 8:
            this.Btn_Align = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 9:
            this.alignPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 142 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.alignPopup.Opened += new System.EventHandler(this.alignPopup_Opened);
            
            #line default
            #line hidden
            return;
            case 10:
            this.List_VertAlign = ((System.Windows.Controls.ListBox)(target));
            
            #line 145 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.List_VertAlign.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnAlignmentChanged);
            
            #line default
            #line hidden
            return;
            case 11:
            this.List_HoriAlign = ((System.Windows.Controls.ListBox)(target));
            
            #line 169 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.List_HoriAlign.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnAlignmentChanged);
            
            #line default
            #line hidden
            return;
            case 12:
            this._colorEditToolbar = ((PAShell.Toolbar.ColorEditToolbar)(target));
            return;
            case 13:
            this._colorProfileToolbar = ((PAShell.Toolbar.ShapeEditControl)(target));
            return;
            case 14:
            this.BTN_Char_Frame = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 15:
            this._charFramePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 16:
            this.tbxLeft = ((System.Windows.Controls.TextBox)(target));
            
            #line 248 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxLeft.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.TextBox_TextChanged);
            
            #line default
            #line hidden
            
            #line 248 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxLeft.KeyDown += new System.Windows.Input.KeyEventHandler(this.TextBox_KeyDown);
            
            #line default
            #line hidden
            
            #line 248 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxLeft.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.TextBox_MouseWheel);
            
            #line default
            #line hidden
            return;
            case 17:
            this.spinLeft = ((System.Windows.Controls.Slider)(target));
            return;
            case 18:
            this.tbxRight = ((System.Windows.Controls.TextBox)(target));
            
            #line 270 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxRight.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.TextBox_TextChanged);
            
            #line default
            #line hidden
            
            #line 270 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxRight.KeyDown += new System.Windows.Input.KeyEventHandler(this.TextBox_KeyDown);
            
            #line default
            #line hidden
            
            #line 270 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxRight.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.TextBox_MouseWheel);
            
            #line default
            #line hidden
            return;
            case 19:
            this.spinRight = ((System.Windows.Controls.Slider)(target));
            return;
            case 20:
            this.tbxTop = ((System.Windows.Controls.TextBox)(target));
            
            #line 292 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxTop.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.TextBox_TextChanged);
            
            #line default
            #line hidden
            
            #line 292 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxTop.KeyDown += new System.Windows.Input.KeyEventHandler(this.TextBox_KeyDown);
            
            #line default
            #line hidden
            
            #line 292 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxTop.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.TextBox_MouseWheel);
            
            #line default
            #line hidden
            return;
            case 21:
            this.spinTop = ((System.Windows.Controls.Slider)(target));
            return;
            case 22:
            this.tbxBottom = ((System.Windows.Controls.TextBox)(target));
            
            #line 314 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxBottom.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.TextBox_TextChanged);
            
            #line default
            #line hidden
            
            #line 314 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxBottom.KeyDown += new System.Windows.Input.KeyEventHandler(this.TextBox_KeyDown);
            
            #line default
            #line hidden
            
            #line 314 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.tbxBottom.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.TextBox_MouseWheel);
            
            #line default
            #line hidden
            return;
            case 23:
            this.spinBottom = ((System.Windows.Controls.Slider)(target));
            return;
            case 24:
            this.BTN_Sp_Chars = ((System.Windows.Controls.Button)(target));
            
            #line 340 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.BTN_Sp_Chars.Click += new System.Windows.RoutedEventHandler(this.OnInsertCharClicked);
            
            #line default
            #line hidden
            return;
            case 25:
            this.BTN_Link_body_text = ((System.Windows.Controls.Button)(target));
            
            #line 350 "..\..\..\toolbar\BodyTextEditPopupControl.xaml"
            this.BTN_Link_body_text.Click += new System.Windows.RoutedEventHandler(this.OnLinkTextClicked);
            
            #line default
            #line hidden
            return;
            case 26:
            this.menuRotate = ((System.Windows.Controls.Menu)(target));
            return;
            case 27:
            this._objectControl = ((PAShell.Toolbar.ObjectControl)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
