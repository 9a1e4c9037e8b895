/*
 * Stand-in for the module manager of the Composite Application Library (Prism CAL 2),
 * namespace Microsoft.Practices.Composite.Modularity. Run initializes the catalog and then every
 * module marked WhenAvailable, each after the modules it depends on: the module type is found by
 * its assembly-qualified name, its assembly loaded from the file that ModuleInfo.Ref names when
 * it is not loaded yet, the module resolved through the Unity container and its Initialize
 * called. A failure is logged and rethrown wrapped in ModuleInitializeException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModuleManager
    {
        void Run();
    }

    public class ModuleManager : IModuleManager
    {
        readonly IUnityContainer _container;
        readonly IModuleCatalog _catalog;
        readonly ILoggerFacade _logger;

        public ModuleManager(IUnityContainer container, IModuleCatalog catalog, ILoggerFacade logger)
        {
            _container = container;
            _catalog = catalog;
            _logger = logger;
        }

        public void Run()
        {
            _catalog.Initialize();
            var modules = _catalog.Modules.ToDictionary(module => module.ModuleName);
            foreach (var module in modules.Values.Where(module => module.InitializationMode == InitializationMode.WhenAvailable).ToList())
                Initialize(module, modules, new HashSet<string>());
        }

        void Initialize(ModuleInfo module, IDictionary<string, ModuleInfo> modules, ISet<string> dependents)
        {
            if (module.State != ModuleState.NotStarted)
                return;
            if (!dependents.Add(module.ModuleName))
                throw new ModuleInitializeException(string.Format(CultureInfo.CurrentCulture, "Module {0} depends on itself.", module.ModuleName), null);
            foreach (var name in module.DependsOn)
            {
                ModuleInfo dependency;
                if (!modules.TryGetValue(name, out dependency))
                    throw new ModuleInitializeException(string.Format(CultureInfo.CurrentCulture, "Module {0} depends on module {1}, which is not in the catalog.", module.ModuleName, name), null);
                Initialize(dependency, modules, dependents);
            }
            dependents.Remove(module.ModuleName);

            try
            {
                _logger.Log("Initializing module " + module.ModuleName, Category.Debug, Priority.Low);
                module.State = ModuleState.Initializing;
                var type = Type.GetType(module.ModuleType, name => LoadAssembly(name, module), null, true);
                var instance = (IModule)_container.Resolve(type);
                instance.Initialize();
                module.State = ModuleState.Initialized;
            }
            catch (Exception exception)
            {
                _logger.Log(exception.ToString(), Category.Exception, Priority.High);
                throw new ModuleInitializeException(string.Format(CultureInfo.CurrentCulture, "Module {0} failed to initialize: {1}", module.ModuleName, exception.Message), exception);
            }
        }

        static Assembly LoadAssembly(AssemblyName name, ModuleInfo module)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.FullName == name.FullName);
            if (loaded != null)
                return loaded;
            return string.IsNullOrEmpty(module.Ref) ? Assembly.Load(name) : Assembly.LoadFrom(new Uri(module.Ref).LocalPath);
        }
    }
}
