using System;
using System.Windows;
using System.Windows.Threading;
using SelviRex.ViewModels;
using SelviRex.Views;

namespace SelviRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string AutotaxOutputDirectory = "";

        private void OnStartup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length == 1)
            {
                AutotaxOutputDirectory = e.Args[0];
            }
            // Initial setup
            var mainView = new MainViewRibbon { DataContext = new MainViewModel() };
            mainView.Show();
        }

        private void APP_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
            e.Handled = true;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.DispatcherUnhandledException += this.APP_DispatcherUnhandledException;
            this.Startup += this.OnStartup;
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var splash = new SplashScreen("views/images/splashscreen.png");

            splash.Show(true);
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
