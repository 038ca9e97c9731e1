#pragma warning disable 1591

namespace PAShell.Feature.Share {
    
    
    /// <summary>
    /// YouTubeUploadWindow
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class YouTubeUploadWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 75 "..\..\..\Feature\Share\YouTubeUploadWindow.xaml"
        internal System.Windows.Shapes.Rectangle BG;
        
        #line default
        #line hidden
        
        
        #line 76 "..\..\..\Feature\Share\YouTubeUploadWindow.xaml"
        internal System.Windows.Shapes.Path TopShape_3;
        
        #line default
        #line hidden
        
        
        #line 83 "..\..\..\Feature\Share\YouTubeUploadWindow.xaml"
        internal System.Windows.Controls.TextBlock tbUploadStatus;
        
        #line default
        #line hidden
        
        
        #line 84 "..\..\..\Feature\Share\YouTubeUploadWindow.xaml"
        internal System.Windows.Controls.ProgressBar _progressBar;
        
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
            System.Uri resourceLocater = new System.Uri("/PrintArtist;component/feature/share/youtubeuploadwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Feature\Share\YouTubeUploadWindow.xaml"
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
            this.BG = ((System.Windows.Shapes.Rectangle)(target));
            return;
            case 2:
            this.TopShape_3 = ((System.Windows.Shapes.Path)(target));
            return;
            case 3:
            this.tbUploadStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this._progressBar = ((System.Windows.Controls.ProgressBar)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
