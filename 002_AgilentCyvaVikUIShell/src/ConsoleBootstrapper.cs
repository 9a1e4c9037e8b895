/*
 * Loads the modules without a main window. Processing applies the theme, shows the splash and
 * calls Prism's Run. Run calls CreateShell, which only registers services and returns any existing
 * main window, and then InitializeModules, which connects to the server and loads modules in
 * console-only startup mode. After Run, an application-loaded event announces console-only mode to
 * the modules. Whatever the outcome, the finally block shuts the application down. Dispose then
 * stops the services and releases the connection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.Tools;
using Agilent.CyvaVik.UI.Shell.Services;
using Agilent.CyvaVik.UI.ShellSecurity;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.UnityExtensions;
using Agilent.CyvaVik.UI.Themes;

namespace Agilent.CyvaVik.UI.Shell
{
    internal class ConsoleBootstrapper : UnityBootstrapper, IBootstrapper, IDisposable
    {
        #region Fields
        IModuleCatalog _catalog;
        /// <summary>
        /// Handed to Prism through LoggerFacade, so framework log messages pass through this
        /// adapter. It is set in the constructor because Run reads LoggerFacade before anything
        /// else.
        /// </summary>
        readonly LogAdapter _logAdapter;
        readonly CommandLineService _commandLineService;
        readonly ConnectionExtension _connectionExtension;
        /// <summary>
        /// Never cleared, so every call to Dispose also calls this controller's Dispose.
        /// </summary>
        readonly ConnectionController _connectionController;

        /// <summary>
        /// A reference to the ILoggerFacade implementation that will be used as the ILoggerFacade in the application.
        /// </summary>
        protected override ILoggerFacade LoggerFacade
        {
            get
            {
                return _logAdapter;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ConsoleBootstrapper class.
        /// </summary>
        /// <param name="commandLineService"></param>
        public ConsoleBootstrapper(CommandLineService commandLineService)
        {
            _logAdapter = new LogAdapter();
            _commandLineService = commandLineService;
            _connectionExtension = new ConnectionExtension();
            _connectionController = new ConnectionController(_connectionExtension, UIElements.ApplicationName);
            // Connection failures reported through ErrorHandler are routed to this controller.
            ErrorHandler.OnConnectionFailure = _connectionController.OnConnectionFailure;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the shell or main window of the application.
        /// </summary>
        /// <returns>The shell of the application.</returns>
        protected override DependencyObject CreateShell()
        {
			RegisterServices();
			// No window is created here. The application's current main window, which may be null,
			// is returned to Prism as the shell.
			return Application.Current.MainWindow;
        }

        void RegisterServices()
        {
            Logger.Info("RegisterServices");
            // Uses the console dialog service in place of the advanced one. No layout, ribbon or
            // status bar services are registered.
            ServiceFactory.RegisterType<IStandardDialogService, ConsoleStandardDialogService>();
            ServiceFactory.RegisterType<IUserDialogService, UserDialogService>();
            ServiceFactory.RegisterInstance<ICommandLineService>(_commandLineService);
            ServiceFactory.RegisterInstance<IConnectionExtension>(_connectionExtension);

            ServiceFactory.RegisterType<IResourceService, ResourceService>();
            // The activity service is registered by type and is never started here, unlike in the
            // windowed startup.
            ServiceFactory.RegisterType<IActivityService, ActivityService>(true);
        }

        string GetModulesDirectory()
        {
            var modulesDirectory = _connectionExtension.ModulesDirectory;
            // An empty or missing modules folder falls back to the folder of the running
            // executable. The result stays null or empty if the main module is unavailable.
            if (string.IsNullOrEmpty(modulesDirectory))
            {
                var module = Process.GetCurrentProcess().MainModule;
                if (module != null)
                    modulesDirectory = Path.GetDirectoryName(module.FileName);
            }
            return modulesDirectory;
        }

        protected override IModuleCatalog GetModuleCatalog()
        {
            // Cached so that Prism and later readers share one catalog. ConsoleOnly mode is passed
            // to the catalog instead of Full.
            return _catalog ?? (_catalog = new DirectoryModuleCatalog(StartupModeEnum.ConsoleOnly) { ModulePath = GetModulesDirectory() });
        }

        protected override void InitializeModules()
        {
            // Without a server connection no modules load, and the exception makes Processing shut
            // down.
            if (!_connectionController.Connect())
            {
                Logger.Info("Could not connect to server " + _connectionExtension.ConnectionString);
                throw new ApplicationInitializationException();
            }

            ServiceFactory.Events.GetEvent<InitModuleEvent>().Subscribe(OnModuleInitialize);
            base.InitializeModules();
        }

        /// <summary>
        /// Module names are only logged at verbose level, not shown on the splash screen.
        /// </summary>
        static void OnModuleInitialize(string moduleName)
        {
            Logger.Verbose(string.Format(UIElements.BootstrapperInitializingModule, moduleName));
        }
        #endregion
        public void Processing()
        {
            Logger.Info("Console mode");
            try
            {
                ThemeManager.ApplyTheme(Application.Current, "AgilentStyles");
                _connectionController.ShowSplash();
                _connectionController.ShowMessage(UIElements.Connecting);

                Run();
                Logger.Info("Instrument launch");
                // Published only if Run completed. It tells subscribers that the application
                // loaded in console-only mode.
                ServiceFactory.Events.GetEvent<ApplicationLoadedEvent>().PublishAndForget(StartupModeEnum.ConsoleOnly);
            }
            catch (ApplicationInitializationException)
            {
                ApplicationManager.ShutdownApplication();
            }
            catch (Exception exception)
            {
                // Other failures are only logged. No message box is shown in console mode.
                Logger.Info("Got exception: ", exception.Message);
                Logger.Error(exception);
            }
            finally
            {
                Logger.Info("Shutdown");
                // The finally block shuts down on every path, including success, so a console run
                // ends once the modules are loaded and the event is published. After an
                // initialization failure, shutdown is also requested from the catch block.
                ApplicationManager.ShutdownApplication();
            }
        }
    
        public void Dispose()
        {
            // Services are shut down before the connection controller is disposed, each in its own
            // try block, so a failure in the first step still lets the second run.
            try
            {
                ServiceFactory.Shutdown();
            }
            catch (Exception exception)
            {
                Logger.LogExceptionSafe(exception);
            }

            try
            {
                _connectionController.Dispose();
            }
            catch(Exception exception)
            {
                Logger.LogExceptionSafe(exception);
            }
        }
    }
}
