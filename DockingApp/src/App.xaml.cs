/*
 * Sets up crash and usage reporting for the WPF application and sends every unhandled exception to
 * one handler. The constructor hooks the dispatcher and AppDomain unhandled-exception events.
 * OnStartup then registers the App Center crash callbacks, initializes Sentry, and sets a
 * persistent user ID and country code. Only after all of that does it call AppCenter.Start.
 * HandleException reports the exception to both services and then asks the user whether to
 * restart; either answer ends the current process.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace DockingApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gives App Center a stable per-installation user ID. The ClientID registry value is
        /// reused when present; on the first run a new GUID is generated and written back, so later
        /// runs report the same ID.
        /// </summary>
        private void SetUserId()
        {
            var cf = new Common.Common_Function();
            var clientId = cf.getRegistryValue("ClientID") as string;
            if (string.IsNullOrEmpty(clientId))
            {
                clientId = Guid.NewGuid().ToString();
                cf.setRegistryValue("ClientID", clientId);
            }
            AppCenter.SetUserId(clientId);
        }

        /// <summary>
        /// The country code is resolved once and cached in user settings. For example, a first run
        /// in a region named DE stores "DE", and later runs report that saved value even if the
        /// machine's region changes.
        /// </summary>
        private static void SetCountryCode()
        {
            var countryCode = DockingApp.Properties.Settings.Default.CountryCode;
            if (string.IsNullOrEmpty(countryCode))
            {
                countryCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
                DockingApp.Properties.Settings.Default.CountryCode = countryCode;
                DockingApp.Properties.Settings.Default.Save();
            }
            AppCenter.SetCountryCode(countryCode);
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Returning true for every report lets App Center send every pending crash report; the
            // handlers below only log each stage to the console.
            Crashes.ShouldProcessErrorReport = report =>
            {
                Console.WriteLine($"ShouldProcessErrorReport");
                return true;
            };

            // Listen to the SendingErrorReport event.
            Crashes.SendingErrorReport += (sender, args) =>
            {
                Console.WriteLine($"SendingErrorReport");
            };

            // Listen to the SentErrorReport event.
            Crashes.SentErrorReport += (sender, args) =>
            {
                Console.WriteLine($"SentErrorReport");
            };

            // Listen to the FailedToSendErrorReport event.
            Crashes.FailedToSendErrorReport += (sender, args) =>
            {
                Console.WriteLine($"FailedToSendErrorReport");
            };
            // Attach the log file
            Crashes.GetErrorAttachments = report =>
            {
                Console.WriteLine($"GetErrorAttachments");
                string logStr = report.StackTrace;
                // The log is looked up as log.txt beside the executing assembly. When it is
                // absent, the report carries a single text attachment saying so.
                string fulllog = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\log.txt";
                if (!File.Exists(fulllog))
                {
                    return new[] { ErrorAttachmentLog.AttachmentWithText("File not found", "Error.txt") };
                }
                string filename = new FileInfo(fulllog).Name;
                string contentType = "text/plain";

                var bytes = File.ReadAllBytes(fulllog);

                // With the log present, two attachments are sent: a short text file, and the raw
                // bytes of log.txt as text/plain under its own file name.
                return new[] { ErrorAttachmentLog.AttachmentWithText("Hello", "Hello.txt"),
                ErrorAttachmentLog.AttachmentWithBinary(bytes, filename, contentType)
            };

            };

            Initialzer_Sentry();

            SetUserId();
            SetCountryCode();

            AppCenter.Start("<appcenter-app-secret>",
                    typeof(Analytics), typeof(Crashes));
        }

        private void Initialzer_Sentry()
        {
            SentrySdk.Init(o =>
            {
                // Tells which project in Sentry to send events to: registry value SentryDsn; unset,
                // the empty DSN leaves the SDK switched off.
                o.Dsn = new Common.Common_Function().getRegistryValue("SentryDsn") as string ?? string.Empty;
                // When configuring for the first time, to see what the SDK is doing:
                o.Debug = true;
                // Adds stack traces to events captured as plain messages too; FirmwareManager
                // reports its errors through CaptureMessage.
                o.AttachStacktrace = true;
                // Set TracesSampleRate to 1.0 to capture 100% of transactions for tracing.
                // We recommend adjusting this value in production
                o.TracesSampleRate = 1.0;
                // Sample rate for profiling, applied on top of othe TracesSampleRate,
                // e.g. 0.2 means we want to profile 20 % of the captured transactions.
                // We recommend adjusting this value in production.
                o.ProfilesSampleRate = 1.0;
            });
        }

        public App()
        {
            // Hooking both events covers exceptions on the UI thread and on other threads; only
            // the dispatcher event can be marked handled.
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }
        
        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Handled is set only if HandleException returns without throwing. If it throws,
                // that new exception is reported instead and the original stays unhandled.
                HandleException(e.Exception);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed as object; anything not derived from Exception is
                // ignored.
                if (e.ExceptionObject is Exception)
                {
                    HandleException((Exception)e.ExceptionObject);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Reports to App Center and Sentry before the blocking dialog. Cancel is the default
        /// button. OK records a ShowApologizeDialog event and starts a new copy of the executable
        /// before shutting down.
        /// </summary>
        private void HandleException(Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            SentrySdk.CaptureException(ex);
            var result = MessageBox.Show(DockingApp.Resources.Resources.Msg_ApplicationCrash, DockingApp.Resources.Resources.strInfo, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK)
            {
                Analytics.TrackEvent("ShowApologizeDialog");
                Process.Start(ResourceAssembly.Location);
                Application.Current.Shutdown();
            }
            else
            {
                Current.Shutdown();
            }
        }
    }
}
