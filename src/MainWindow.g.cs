#pragma warning disable CS1591

namespace LorneRia {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 19 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.TextBlock VersionLabel;
        
        #line default
        #line hidden
        
        
        #line 20 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.StackPanel OptionsPanel;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.TextBox InstallPath;
        
        #line default
        #line hidden
        
        
        #line 36 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.CheckBox DesktopShortcut;
        
        #line default
        #line hidden
        
        
        #line 41 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.StackPanel ProgressPanel;
        
        #line default
        #line hidden
        
        
        #line 43 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.TextBlock StageLabel;
        
        #line default
        #line hidden
        
        
        #line 45 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.ProgressBar Progress;
        
        #line default
        #line hidden
        
        
        #line 46 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.TextBlock DetailLabel;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.Button PrimaryButton;
        
        #line default
        #line hidden
        
        
        #line 53 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.Button CancelButton;
        
        #line default
        #line hidden
        
        
        #line 61 "..\..\..\..\XanaxSetup\MainWindow.xaml"
        internal System.Windows.Controls.TextBlock PublisherLabel;
        
        #line default
        #line hidden
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.21.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RALNETEC Online Setup;component/mainwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
    }
}

#pragma warning restore CS1591
