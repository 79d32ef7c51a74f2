/*
 * Starts a single instance of the application, shows the main window with a new AppViewModel, and
 * calls Destroy on the shared scan result on exit. A named mutex, held for the life of the
 * process, makes a second start show an error and shut down. When the main window closes, the app
 * shuts down, or, if SwitchLanguage was set first, applies that language and opens a replacement
 * window. Unhandled dispatcher exceptions are shown as a message and then end the app.
 */
using RAMinator.ViewModel;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Threading;
using System.Net;
using System;

namespace RAMinator
{
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a static field so the mutex stays owned while the process runs.
        /// </summary>
        private static Mutex _mutex = null;

        public static ScanResult scanResult = new ScanResult();
        /// <summary>
        /// Set before closing the main window to ask for a reopen in that language; Wnd_Closed
        /// reads it and clears it.
        /// </summary>
        public static string SwitchLanguage = null;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool createdNew;
            // With initiallyOwned true, the first process acquires the mutex; createdNew is false
            // when the name already existed.
            _mutex = new Mutex(true, "AllaRix-RAMINATOR-2.0", out createdNew);

            // nur eine Instanz
            if (!createdNew)
            {
                Trace.ShowErrorMessage(LT.IDS_ERRMSG_APPSTARTED);
                Application.Current.Shutdown();
                return;
            }

            // Set before any window exists, so later HTTP connections through the .NET networking
            // stack use TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Primäres Fenster
            MainWindow mainWin = new MainWindow();
            mainWin.DataContext = new AppViewModel();
            mainWin.Closed += Wnd_Closed;
            // Only the first window gets this handler, so a window reopened after a language
            // switch does not repeat the version check.
            mainWin.ContentRendered += Wnd_ContentRendered;
            mainWin.Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Aufräumen
            scanResult.Destroy();
        }

        private static void Wnd_Closed(object sender, EventArgs e)
        {
            MainWindow wnd1 = sender as MainWindow;

            if (!string.IsNullOrEmpty(SwitchLanguage))
            {
                LT.SetLanguage(SwitchLanguage);
                // Cleared so that a later close without a new request shuts the app down.
                SwitchLanguage = null;

                // The old window is unhooked and the new one is hooked, so each window's close is
                // handled exactly once.
                wnd1.Closed -= Wnd_Closed;

                wnd1 = new MainWindow();
                wnd1.DataContext = new AppViewModel();
                wnd1.Closed += Wnd_Closed;
                wnd1.Show();
            }
            else
            {
                // das Hauptfenster, das geschlossen wurde
                Application.Current.Shutdown();
            }
        }

        private static void Wnd_ContentRendered(object sender, EventArgs e)
        {
            MainWindow mainWin = sender as MainWindow;

            if (mainWin.ViewModel.CheckVersionCommand.CanExecute(null))
            {
                mainWin.ViewModel.CheckVersionCommand.Execute(null);
            }
        }

        public static void DoEvents()
        {
            // An empty delegate invoked at Render priority returns only after queued work at that
            // priority or higher has run, which lets layout and rendering catch up during long
            // work on the UI thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate { }));
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string msg = e.Exception.Message;
            if (msg.ToLower().Contains("could not load file or assembly"))
            {
                msg = LT.IDS_ERR_SYSFILEMISSING;
            }

            Trace.ShowErrorMessage(msg);
            // Marking the exception handled stops WPF's default crash, and the explicit Shutdown
            // that follows still ends the app.
            e.Handled = true;
            Application.Current.Shutdown();
        }
    }
}
