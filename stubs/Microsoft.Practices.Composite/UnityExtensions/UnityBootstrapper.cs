/*
 * Stand-in for the Unity bootstrapper of the Composite Application Library (Prism CAL 2),
 * namespace Microsoft.Practices.Composite.UnityExtensions. Run takes the logger, creates the Unity
 * container, registers the logger, the module catalog, the event aggregator and the module
 * manager in it, creates the shell and then initializes the modules through the module manager.
 */
using System.Windows;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Composite.UnityExtensions
{
    public abstract class UnityBootstrapper
    {
        readonly ILoggerFacade _defaultLogger = new TraceLogger();

        protected virtual ILoggerFacade LoggerFacade
        {
            get { return _defaultLogger; }
        }

        protected IUnityContainer Container { get; private set; }

        public void Run()
        {
            var logger = LoggerFacade;
            logger.Log("Creating Unity container", Category.Debug, Priority.Low);
            Container = new UnityContainer();
            ConfigureContainer();
            logger.Log("Creating shell", Category.Debug, Priority.Low);
            CreateShell();
            logger.Log("Initializing modules", Category.Debug, Priority.Low);
            InitializeModules();
            logger.Log("Bootstrapper sequence completed", Category.Debug, Priority.Low);
        }

        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance<ILoggerFacade>(LoggerFacade);
            Container.RegisterInstance<IModuleCatalog>(GetModuleCatalog());
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());
        }

        protected virtual IModuleCatalog GetModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }
    }
}
