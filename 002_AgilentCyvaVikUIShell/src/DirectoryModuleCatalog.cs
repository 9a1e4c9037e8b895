/*
 * Fills a Prism module catalog by scanning a folder of DLLs inside a temporary child AppDomain.
 * The plug-in files are only reflection-loaded there, and that domain is unloaded afterwards.
 * InnerLoad checks ModulePath, creates the child domain and builds an InnerModuleInfoLoader inside
 * it through a cross-domain proxy. The loader first reflection-loads every file-backed assembly of
 * the main domain so the module base type can be found by name. It then reads each new DLL's
 * exported types, attributes and dependencies into ModuleInfo objects that are passed back. The
 * startup mode picks which base type and which attribute types are matched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Agilent.CyvaVik.UI.Infrastructure.Modules;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Modularity;

namespace Agilent.CyvaVik.UI.Shell
{
    public class DirectoryModuleCatalog : ModuleCatalog
    {
        /// <summary>
        /// Set at construction and handed into the child domain, where it chooses between the
        /// console-module and the core-module base type and attributes.
        /// </summary>
        private readonly StartupModeEnum _startupMode;
        #region properties

        /// <summary>
        /// Folder scanned for plug-in DLLs; it must name an existing directory before the catalog
        /// loads, or InnerLoad throws.
        /// </summary>
        public string ModulePath { get; set; }

        #endregion

        #region constructors

        public DirectoryModuleCatalog(StartupModeEnum startupMode)
        {
            _startupMode = startupMode;
        }
        #endregion

        /// <summary>
        /// Called by the base catalog when it loads; every module found in ModulePath is added to
        /// Items, and nothing is added if the loader type has no assembly.
        /// </summary>
        protected override void InnerLoad()
        {
            if (string.IsNullOrEmpty(ModulePath))
            {
                throw new InvalidOperationException(Errors.ModulesDirectoryEmptyOrNull);
            }
            if (!Directory.Exists(ModulePath))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Errors.ModulesDirectoryNotFound, ModulePath));
            }

            // The child domain owns all reflection-only loads, and the finally block unloads it
            // even when scanning throws.
            var init = BuildChildDomain(AppDomain.CurrentDomain);

            try
            {
                var assemblies = new List<string>();
                // Dynamic AssemblyBuilder assemblies and assemblies without a file location are
                // skipped, because the child domain can only reflection-load from a path.
                var loadedAssemblies =
                    AppDomain.CurrentDomain.GetAssemblies().
                        Where(
                            assembly => 
                                !(assembly is System.Reflection.Emit.AssemblyBuilder) && !String.IsNullOrEmpty(assembly.Location)).Select(
                                    assembly => 
                                        assembly.Location);


                assemblies.AddRange(loadedAssemblies);

                Type loaderType = typeof (InnerModuleInfoLoader);

                if (loaderType.Assembly != null)
                {
                    // CreateInstanceFrom builds the loader inside the child domain; since it
                    // derives from MarshalByRefObject, Unwrap returns a proxy and every call below
                    // runs in that domain.
                    var loader =
                      (InnerModuleInfoLoader)init.CreateInstanceFrom(loaderType.Assembly.Location,
                      loaderType.FullName).Unwrap();

                    // Order matters: the main domain's assemblies must be reflection-loaded first,
                    // because GetModuleInfos looks up the IModule or IConsoleModule assembly among
                    // the reflection-only assemblies and First throws if it is absent.
                    loader.LoadAssemblies(assemblies);
                    // The ModuleInfo array comes back into this domain before the child domain is
                    // unloaded.
                    Items.AddRange(loader.GetModuleInfos(ModulePath, _startupMode));
                }
            }
            finally
            {
                AppDomain.Unload(init);
            }
        }

        /// <summary>
        /// Virtual so a subclass can change how the discovery domain is made; the child copies the
        /// parent's evidence and setup, so it shares the base directory and probing settings.
        /// </summary>
        protected virtual AppDomain BuildChildDomain(AppDomain parentDomain)
        {
            var evidence = new System.Security.Policy.Evidence(parentDomain.Evidence);
            AppDomainSetup setup = parentDomain.SetupInformation;
            return AppDomain.CreateDomain("DiscoveryRegion", evidence, setup);
        }

        /// <summary>
        /// Runs inside the child domain, so all of its reflection-only state lives there and goes
        /// away when that domain is unloaded.
        /// </summary>
        class InnerModuleInfoLoader : MarshalByRefObject
        {
            internal ModuleInfo[] GetModuleInfos(string path, StartupModeEnum startupMode)
            {
                var directory = new DirectoryInfo(path);
                // Dependencies of a scanned DLL that are not yet reflection-loaded go through
                // OnReflectionOnlyResolve, which looks in the scanned folder first.
                ResolveEventHandler resolveEventHandler = (sender, args) => OnReflectionOnlyResolve(args, directory);
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += resolveEventHandler;
                Type moduleType = null;
                // The base type is taken from the reflection-only copy of its assembly rather than
                // from typeof, because reflection-only types are distinct from runtime types and
                // IsAssignableFrom would not match across them.
                if (startupMode == StartupModeEnum.EBenchAdvancement)
                {
                    Assembly consoleModuleAssembly = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies().First(
                        asm => asm.FullName == typeof(IConsoleModule).Assembly.FullName);
                    moduleType = consoleModuleAssembly.GetType(typeof(IConsoleModule).FullName);
                }
                else
                {
                    Assembly coreModuleAssembly = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies().First(
                        asm => asm.FullName == typeof(IModule).Assembly.FullName);
                    moduleType = coreModuleAssembly.GetType(typeof(IModule).FullName);
                }

                ModuleInfo[] modulelist = GetNotAllreadyLoadedModuleInfos(directory, moduleType, startupMode);

                // The handler is detached after scanning so it does not stay registered on the
                // domain.
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= resolveEventHandler;

                return modulelist;
            }

            /// <summary>
            /// Only DLLs whose file name does not match, case-insensitively, an already
            /// reflection-loaded assembly are scanned. Copies of main-domain assemblies are
            /// therefore not treated as plug-ins; for example, a Shell.dll in ModulePath is skipped
            /// if Shell.dll was loaded from the application folder.
            /// </summary>
            private static ModuleInfo[] GetNotAllreadyLoadedModuleInfos(DirectoryInfo directory, Type moduleType, StartupModeEnum startupMode)
            {
                // The snapshot is taken once, so DLLs loaded while scanning do not change the
                // filter.
                Assembly[] alreadyLoadedAssemblies = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies();
                var modules = new List<ModuleInfo>();
                foreach (
                    FileInfo file in
                        directory.GetFiles("*.dll").Where(
                            file =>
                            alreadyLoadedAssemblies.FirstOrDefault(
                                assembly =>
                                String.Compare(Path.GetFileName(assembly.Location), file.Name,
                                               StringComparison.OrdinalIgnoreCase) == 0) == null)
                        )
                {
                    try
                    {
                        Assembly assembly = Assembly.ReflectionOnlyLoadFrom(file.FullName);
                        // A type qualifies when it is exported, assignable to the base type, not
                        // the base type itself and not abstract; one DLL may yield several
                        // modules.
                        modules.AddRange(
                            assembly.GetExportedTypes().Where(moduleType.IsAssignableFrom).Where(
                                t => t != moduleType && !t.IsAbstract).Select(type => CreateModuleInfo(type, startupMode)));
                    }
                    catch (Exception ex)
                    {
                        // Failures such as an unreadable file or a missing dependency are logged.
                        Logger.Error(ex);
                        continue;
                    }
                }

                return modules.ToArray();
            }

            /// <summary>
            /// Resolution order is an assembly already reflection-loaded with the same full name
            /// (case-insensitive), then a DLL named after the simple name in the scanned folder,
            /// then the normal reflection-only probe by full name.
            /// </summary>
            private static Assembly OnReflectionOnlyResolve(ResolveEventArgs args, DirectoryInfo directory)
            {
                Assembly loadedAssembly = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies().FirstOrDefault(asm => string.Equals(asm.FullName, args.Name, StringComparison.OrdinalIgnoreCase));
                if (loadedAssembly != null)
                {
                    return loadedAssembly;
                }
                var assemblyName = new AssemblyName(args.Name);
                string dependentAssemblyFilename = Path.Combine(directory.FullName, assemblyName.Name + ".dll");
                if (File.Exists(dependentAssemblyFilename))
                {
                    return Assembly.ReflectionOnlyLoadFrom(dependentAssemblyFilename);
                }

                try
                {
                    return Assembly.ReflectionOnlyLoad(args.Name);
                }
                catch (FileNotFoundException)
                {
                    // When the exact name cannot be probed, the assembly is loaded for execution
                    // to learn the full name the runtime binds it to, and that name is
                    // reflection-loaded instead; an exception from Assembly.Load leaves the
                    // handler.
                    Logger.Info("Could not probe assembly {0}", args.Name);

                    Assembly app = Assembly.Load(args.Name);
                    
                    Logger.Info("Will probe {0} instead", app.FullName);
                    
                    return Assembly.ReflectionOnlyLoad(app.FullName);
                }
            }

            /// <summary>
            /// Missing files are ignored so one absent path does not stop the rest; other load
            /// errors propagate to InnerLoad.
            /// </summary>
            internal void LoadAssemblies(IEnumerable<string> assemblies)
            {
                foreach (string assemblyPath in assemblies)
                {
                    try
                    {
                        Assembly.ReflectionOnlyLoadFrom(assemblyPath);
                    }
                    catch (FileNotFoundException)
                    {
                    }
                }
            }

            /// <summary>
            /// Attributes are read through CustomAttributeData because reflection-only types cannot
            /// be instantiated, so their values come from named and constructor arguments rather
            /// than attribute objects.
            /// </summary>
            private static ModuleInfo CreateModuleInfo(Type type, StartupModeEnum startupMode)
            {
                string moduleName = type.Name;
                var onDemand = false;
                // Attribute types are matched by full name, since the reflection-only attribute
                // type differs from the runtime one.
                string moduleAttributeFullname = startupMode == StartupModeEnum.EBenchAdvancement ? typeof(ConsoleModuleAttribute).FullName : typeof(ModuleAttribute).FullName;
                CustomAttributeData attribute =
                    (from cad in CustomAttributeData.GetCustomAttributes(type) 
                     where cad.Constructor.DeclaringType.FullName == moduleAttributeFullname 
                     select cad).FirstOrDefault();

                // Without the attribute, the module is named after its type and loads when
                // available.
                if (attribute != null)
                {
                    // Later arguments override earlier ones, so if both OnDemand and StartupLoaded
                    // appear, the last one in NamedArguments decides; for example, OnDemand=true
                    // followed by StartupLoaded=true leaves onDemand false.
                    foreach (CustomAttributeNamedArgument argument in attribute.NamedArguments)
                    {
                        string argumentName = argument.MemberInfo.Name;
                        switch (argumentName)
                        {
                            case "ModuleName":
                                moduleName = (string)argument.TypedValue.Value;
                                break;
                            case "OnDemand":
                                onDemand = (bool)argument.TypedValue.Value;
                                break;
                            case "StartupLoaded":
                                // note: StartupLoaded = !OnDemand, but for compatibility 
                                onDemand = !(bool)argument.TypedValue.Value;
                                break;
                        }
                    }
                }
                string moduleDependencyAttributeFullname = startupMode == StartupModeEnum.EBenchAdvancement ? typeof(ConsoleModuleDependencyAttribute).FullName : typeof(ModuleDependencyAttribute).FullName;
                IEnumerable<CustomAttributeData> dependsOnAttributes = from cad in CustomAttributeData.GetCustomAttributes(type)
                                                      where cad.Constructor.DeclaringType.FullName == moduleDependencyAttributeFullname
                                                      select cad;
                // Each dependency attribute contributes its first constructor argument as a module
                // name; the query is lazy and runs when AddRange enumerates it.
                IEnumerable<string> dependencies = from cad in dependsOnAttributes
                                                   select (string)cad.ConstructorArguments[0].Value;


                // The module type is identified by its assembly-qualified name, and Ref holds the
                // assembly's CodeBase URI pointing at the scanned DLL.
                var moduleInfo = new ModuleInfo(moduleName, type.AssemblyQualifiedName)
                {
                    InitializationMode = onDemand ? InitializationMode.OnDemand : InitializationMode.WhenAvailable,
                    Ref = type.Assembly.CodeBase
                };
                moduleInfo.DependsOn.AddRange(dependencies);

                return moduleInfo;
            }
        }
    }
}
