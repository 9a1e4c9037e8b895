/*
 * Starts the application from the WPF Startup event: it wires the error and exit handlers, applies
 * an optional locale parameter, then picks a console or windowed bootstrapper by startup mode and
 * runs it. The bootstrapper is kept in _boot, created at startup and disposed on exit. Both error
 * handlers log the exception and pass it to ShowUnhandledException, which shows a plain message
 * box until a windowed bootstrapper exists and otherwise hands the error to the error handler,
 * shutting down only for terminating errors.
 */
using System;
using System.Windows;
using Agilent.CyvaVik.UI.Shell.Services;
using System.Threading;
using System.Globalization;
using System.Windows.Threading;

namespace Agilent.CyvaVik.UI.Shell
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private IBootstrapper _boot;
        private CommandLineService _commandLineService;

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            Logger.Info("Application startup");

            //Hooking up exception handlers
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(ApplicationDispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainUnhandledException);

            //Hooking up exit event
            this.Exit += new ExitEventHandler(ApplicationExit);

            _commandLineService = new CommandLineService(e);
            // The UI culture is set before the localization call so that it already sees the
            // requested culture.
            SetCurrentLocale(_commandLineService);
            OutlookBarLocalization.Localize();

            // Silent mode gets the console bootstrapper; every other mode gets the windowed one.
            if (_commandLineService.StartupMode == Infrastructure.Services.StartupModeEnum.SilentMode)
            {
                _boot = new ConsoleBootstrapper(_commandLineService);
            }
            else
            {
                _boot = new Bootstrapper(_commandLineService);
            }
            _boot.Processing();
        }

        private static void SetCurrentLocale(CommandLineService commandLineService)
        {
            // Only the first parameter beginning with "locale" is used, and the match is
            // case-sensitive, so "Locale:fr-FR" is ignored.
            string param = commandLineService.Parameters.Find(p => p.StartsWith("locale"));
            if (param != null)
            {
                // For "locale:fr-FR" the separator is at index 6 and the culture name is "fr-FR";
                // "locale" with no separator only logs a warning.
                int index = param.IndexOfAny(new[] { '=', ':' });
                if (index == -1)
                {
                    Logger.Warning("Invalid sintax of -locale parameter. Example: -param locale:fr-FR");
                    return;
                }
                var localeName = param.Substring(index + 1);
                // "locale=" leaves an empty name, which is skipped with no warning.
                if (string.IsNullOrEmpty(localeName))
                {
                    return;
                }
                try
                {
                    var newLocale = new CultureInfo(localeName);
                    // Only the UI culture changes; CurrentCulture, which formats numbers and
                    // dates, is left as it was.
                    Thread.CurrentThread.CurrentUICulture = newLocale;
                    Logger.Info("Current culture set to: {0}", newLocale.EnglishName);
                }
                catch (ArgumentException)
                {
                    Logger.Warning("Invalid culture name in locale parameter: {0}", localeName);
                }
            }
        }

        /// <summary>
        ///     Handles the application exit event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.ExitEventArgs" /> instance containing the event data.</param>
        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // The check covers an exit before startup assigned a bootstrapper, and clearing the
            // field keeps it from being disposed twice.
            if (_boot != null)
            {
                _boot.Dispose();
                _boot = null;
            }

            Logger.Info("Application finished");
            // The logger is shut down last so the final message above is still written.
            Logger.Shutdown();
        }

        /// <summary>
        ///     Handles any unhandled exception raised in the application domain
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.UnhandledExceptionEventArgs" /> instance containing the event data.</param>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Logger.Error(e.ExceptionObject);
                // Exception objects that are not Exception instances are only logged.
                if (e.ExceptionObject is Exception)
                {
                    ShowUnhandledException(e.ExceptionObject as Exception, e.IsTerminating);
                }              
            }
            catch (Exception ex)
            {
                // Failures inside the handler are logged and swallowed so the handler itself never
                // throws.
                Logger.LogExceptionSafe(ex); // Log better then ignore.
            }
        }

        /// <summary>
        ///     Handles any exception occurred in the UI thread of the application
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Threading.DispatcherUnhandledExceptionEventArgs" /> instance containing the event data.</param>
        private void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Marking the exception handled keeps the dispatcher running, and false is passed
                // so UI-thread errors never shut the application down.
                e.Handled = true;
                Logger.Error(e.Exception);
                ShowUnhandledException(e.Exception, false);
            }
            catch (Exception ex)
            {
                Logger.LogExceptionSafe(ex); // Log better then ignore.
            }
        }

        /// <summary>
        /// Shows the unhandled exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="terminating">Whether the application is terminating.</param>
        private void ShowUnhandledException(Exception exception, bool terminating)
        {
            // With no bootstrapper yet, or in silent mode, a message box is shown and the method
            // returns, so this path never calls Shutdown even for a terminating error.
            if (_boot == null || _commandLineService.StartupMode == Infrastructure.Services.StartupModeEnum.SilentMode)
            {
                MessageBox.Show(
                    exception.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            ErrorHandler.Handle(Errors.ErrorOccured, exception);
            // Only the AppDomain handler can pass true here, from IsTerminating.
            if (terminating)
            {
                Shutdown();
            }
        }
    }
}
