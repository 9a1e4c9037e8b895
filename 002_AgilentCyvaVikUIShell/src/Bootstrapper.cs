/*
 * Starts the full windowed application. Processing applies the theme, shows a splash screen and
 * calls Prism's Run. Run first calls CreateShell, which builds the main window and registers the
 * shared services, and then InitializeModules, which connects to the server and loads the modules
 * found in the modules folder. After Run returns, the main window is shown, an activity service is
 * started and the splash is hidden. Any failure along the way shuts the application down. Dispose
 * later tears down the window, then the services, then the server connection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.Tools;
using Agilent.CyvaVik.UI.Services;
using Agilent.CyvaVik.UI.Shell.Services;
using Agilent.CyvaVik.UI.Shell.Views;
using Agilent.CyvaVik.UI.ShellSecurity;
using Agilent.CyvaVik.UI.Themes;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.UnityExtensions;
using Microsoft.Practices.Unity;

namespace Agilent.CyvaVik.UI.Shell
{
    internal class Bootstrapper : UnityBootstrapper, IBootstrapper, IDisposable
    {
        #region Fields
        ShellView _shellView;
        IModuleCatalog _catalog;
        readonly CommandLineService _commandLineService;
        readonly ConnectionExtension _connectionExtension;
        /// <summary>
        /// Not readonly because Dispose clears it after disposing it, so a second Dispose skips
        /// that step.
        /// </summary>
        ConnectionController _connectionController;
        #endregion
        #region Constructors/Destructors
        public Bootstrapper(CommandLineService commandLineService)
        {
            _commandLineService = commandLineService;
            _connectionExtension = new ConnectionExtension();
            _connectionController = new ConnectionController(_connectionExtension, UIElements.ApplicationName);
            // Connection failures reported through ErrorHandler anywhere in the application are
            // handed to the same controller that drives the splash screen.
            ErrorHandler.OnConnectionFailure = _connectionController.OnConnectionFailure;
        }
        #endregion


        #region Methods
        public void Processing()
        {
            Logger.Info("Bootstrapper start");
            try
            {
                ThemeManager.ApplyTheme(Application.Current, "AgilentStyles");
                _connectionController.ShowSplash();            
                _connectionController.ShowMessage(UIElements.Connecting);
                // Run calls CreateShell, which sets _shellView, before InitializeModules. If
                // connecting or a module fails, the exception escapes here and the window is never
                // shown.
                Run();

                // Modules are told that loading is complete before the main window is initialized
                // and shown.
                ServiceFactory.Events.GetEvent<ModulesLoadedEvent>().PublishAndForget(null);
                Application.Current.MainWindow = _shellView;
                _shellView.Initialize();
                _shellView.Show();

                // Created and started only after the window is shown, and registered as the single
                // IActivityService instance before Start is called.
                var activityService = new ActivityService();
                ServiceFactory.RegisterInstance<IActivityService>(activityService);
                activityService.Start();

                _connectionController.HideSplash();
            }
            catch (ModuleInitializeException exception)
            {
                // Prism wraps an exception thrown while initializing a module in
                // ModuleInitializeException. When the inner exception is
                // ApplicationInitializationException, the shutdown is intended and no error is
                // shown to the user.
                if (exception.InnerException is ApplicationInitializationException)
                    Logger.Verbose("Expected application initialization exception");
                else
                {
                    Logger.Error(exception);
                    MessageBox.Show(exception.Message, Errors.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                ApplicationManager.ShutdownApplication();
            }
            catch (ApplicationInitializationException)
            {
                // Thrown directly by InitializeModules when the server connection fails, so Prism
                // does not wrap it.
                Logger.Verbose("Expected application initialization exception");
                ApplicationManager.ShutdownApplication();
            }
            catch (Exception exception)
            {
                // Any other failure is logged and shown in a message box before the application
                // shuts down.
                Logger.Error(exception);
                MessageBox.Show(exception.Message, Errors.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                ApplicationManager.ShutdownApplication();
            }
        }

        protected override DependencyObject CreateShell()
        {
            _shellView = new ShellView();
            ServiceFactory.RegisterInstance(_shellView);

            RegisterServices();

            return _shellView;
        }

        void RegisterServices()
        {
            ServiceFactory.RegisterInstance<IConnectionExtension>(_connectionExtension);

            ServiceFactory.RegisterType<IResourceService, ResourceService>();
            ServiceFactory.RegisterType<ILongOperationService, LongOperationService>(true);
            ServiceFactory.RegisterInstance<ICommandLineService>(_commandLineService);

            ServiceFactory.RegisterInstance<ILayoutService>(new LayoutService());
            ServiceFactory.RegisterInstance<IRibbonService>(new RibbonService());
            ServiceFactory.RegisterInstance<IContextMenuService>(new ContextMenuService());
            ServiceFactory.RegisterInstance<IExtensionService>(new ExtensionService());

            // One status bar instance is registered under four interfaces, so message, progress
            // and security status updates all reach the same object.
            var statusBarService = new StatusBarService();
            ServiceFactory.RegisterInstance<IStatusBarService>(statusBarService);
            ServiceFactory.RegisterInstance<IMessageStatusService>(statusBarService);
            ServiceFactory.RegisterInstance<IProgressStatusService>(statusBarService);
            ServiceFactory.RegisterInstance<ISecurityStatusService>(statusBarService);

            ServiceFactory.RegisterType<IStandardDialogService, AdvancedStandardDialogService>();
            ServiceFactory.RegisterType<IUserDialogService, UserDialogService>();
        }

        string GetModulesDirectory()
        {
            var modulesDirectory = _connectionExtension.ModulesDirectory;
            // When the connection settings give no modules folder, the folder of the running
            // executable is used. If the process main module is unavailable, the result stays null
            // or empty.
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
            // Created once and cached, because Prism reads the catalog during Run and
            // CreateLoadedModulesList must later read the same instance, whose module states were
            // updated during initialization.
            return _catalog ?? (_catalog = new DirectoryModuleCatalog(StartupModeEnum.Full) { ModulePath = GetModulesDirectory() });
        }

        protected override void InitializeModules()
        {
            // Modules load only after a successful server connection. Otherwise
            // ApplicationInitializationException ends startup quietly in Processing.
            if (!_connectionController.Connect())
            {
                Logger.Info("Could not connect to server " + _connectionExtension.ConnectionString);
                throw new ApplicationInitializationException();
            }

            _connectionController.ShowMessage(UIElements.BootstrapperInitializing);
            // Subscribed just before module loading, so each module's name appears on the splash
            // screen as that module is initialized.
            ServiceFactory.Events.GetEvent<InitModuleEvent>().Subscribe(OnModuleInitialize);
            base.InitializeModules();
            CreateLoadedModulesList();
            _connectionController.ShowMessage(UIElements.BootstrapperFinishingInitialization);
        }

        void OnModuleInitialize(string moduleName)
        {
            _connectionController.ShowMessage(string.Format(UIElements.BootstrapperInitializingModule, moduleName));
        }

        void CreateLoadedModulesList()
        {
            var loadedModuleList = new LoadedModuleCollection();
            var catalog = GetModuleCatalog();
            // Only modules that reached the Initialized state are listed. For example, with three
            // modules in the catalog of which two were initialized, the list holds those two
            // references.
            loadedModuleList.AddRange(catalog.Modules.Where(item => item.State == ModuleState.Initialized).Select(moduleInfo => moduleInfo.Ref));
            ServiceFactory.RegisterInstance(loadedModuleList);
        }
		#endregion
        public void Dispose()
        {
            // Each teardown step has its own try block, so a failure while closing the layout or
            // shutting down services still lets the later steps run. Errors are only logged.
            try
            {
                // Here shell have to close
                if (_shellView != null)
                {
                    // Runs only if a shell was created. Clearing the field makes a repeated
                    // Dispose skip this step.
                    ServiceFactory.Layout.Close();
                    _shellView = null;
                }
            }
            catch (Exception exception)
            {
                Logger.LogExceptionSafe(exception);
            }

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
                if (_connectionController != null)
                {
                    _connectionController.Dispose();
                    _connectionController = null;
                }
            }
            catch (Exception exception)
            {
                Logger.LogExceptionSafe(exception);
            }
        }
    }
}
