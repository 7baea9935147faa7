/*
 * Prepares and starts the WPF application. During startup it loads system settings, applies the
 * saved language to the current thread and to threads created later, checks that the USB
 * communication library file is present and that no other copy of the program is running, and then
 * creates the view-model locator so the services exist. After that it resolves a logger, which the
 * unhandled-exception handler uses to record crashes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Localization;

namespace IXRIFEN.MIO.View
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private ILogger _logger;

        /// <summary>
        /// A static constructor runs before the first App instance exists, so the MVVM Light
        /// dispatcher helper is ready before any view model uses it to marshal work to the UI
        /// thread.
        /// </summary>
        static App()
        {
            DispatcherHelper.Initialize();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            SystemSettings.LoadSystemSettings();

            var appCurrentLanguages = LanguageHandler.GetAppCurrentLanguage();

            Thread.CurrentThread.CurrentCulture = new CultureInfo(appCurrentLanguages.LanguageCode, true);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(appCurrentLanguages.LanguageCode, true);
            // The default cultures apply to threads created after this point, so background work
            // formats text the same way the UI thread does.
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(appCurrentLanguages.LanguageCode, true);
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(appCurrentLanguages.LanguageCode, true);

            if (!File.Exists("LibUsbDotNet.LibUsbDotNet.dll"))
            {
                MessageBox.Show((String.Format(IXRIFEN.MIO.View.Properties.Resources.CommunicationComponentCouldNotBeLocated, Environment.NewLine)),
                string.Empty, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None);

                Application.Current.Shutdown();
            }

            var proc = Process.GetCurrentProcess();
            // The current process is included in this count, so a second running copy gives a
            // count of 2.
            int count = Process.GetProcesses().Where(p => p.ProcessName == proc.ProcessName).Count();
            
            if (count > 1)
            {
                MessageBox.Show(IXRIFEN.MIO.View.Properties.Resources.AlreadyAnInstanceOfModularIOConfigurationToolIsRunning);
                Application.Current.Shutdown();
            }

            base.OnStartup(e);

            // The handler is attached here but only works once the logger is assigned below.
            DispatcherUnhandledException += App_DispatcherUnhandledException;

            // App.xaml's resources are made when first looked up: making the locator here registers the services.
            FindResource("Locator");
            // The logger can only be resolved after the locator has registered the services.
            _logger = SimpleIoc.Default.GetInstance<ILogger>();
        }

        private void App_DispatcherUnhandledException(object sender, 
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // e.Handled is left unset, so after logging, WPF still treats the exception as
            // unhandled.
            _logger.Log(e.Exception, e.Exception.Message, LogLevel.Critical);
        }
    }
}
