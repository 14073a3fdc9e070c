#pragma warning disable CS1591

namespace LorneRia {
    
    
    /// <summary>
    /// App
    /// </summary>
    public class App : global::System.Windows.Application {
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.21.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            
            #line 6 "..\..\..\..\XanaxSetup\App.xaml"
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            
            #line default
            #line hidden
            System.Uri resourceLocater = new System.Uri("/RALNETEC Online Setup;component/app.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\XanaxSetup\App.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.STAThreadAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.21.0")]
        public static void Main() {
            LorneRia.App app = new LorneRia.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

#pragma warning restore CS1591
