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
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.21.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 7 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            ((LorneRia.MainWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 10 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            ((System.Windows.Controls.Grid)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.DragWindow);
            
            #line default
            #line hidden
            return;
            case 3:
            
            #line 14 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MinimizeClick);
            
            #line default
            #line hidden
            return;
            case 4:
            
            #line 15 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseClick);
            
            #line default
            #line hidden
            return;
            case 5:
            this.VersionLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.OptionsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 7:
            this.InstallPath = ((System.Windows.Controls.TextBox)(target));
            return;
            case 8:
            
            #line 32 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BrowseClick);
            
            #line default
            #line hidden
            return;
            case 9:
            this.DesktopShortcut = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 10:
            this.ProgressPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 11:
            this.StageLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 12:
            this.Progress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 13:
            this.DetailLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.PrimaryButton = ((System.Windows.Controls.Button)(target));
            
            #line 52 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            this.PrimaryButton.Click += new System.Windows.RoutedEventHandler(this.InstallClick);
            
            #line default
            #line hidden
            return;
            case 15:
            this.CancelButton = ((System.Windows.Controls.Button)(target));
            
            #line 54 "..\..\..\..\XanaxSetup\MainWindow.xaml"
            this.CancelButton.Click += new System.Windows.RoutedEventHandler(this.CloseClick);
            
            #line default
            #line hidden
            return;
            case 16:
            this.PublisherLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore CS1591
