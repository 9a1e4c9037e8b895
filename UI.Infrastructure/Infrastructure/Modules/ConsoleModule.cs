/*
 * Modules loaded by the shell's catalog in its console-only advancement mode: they implement
 * IConsoleModule and carry these attributes instead of Prism's IModule, ModuleAttribute and
 * ModuleDependencyAttribute, which the catalog reads by name in the same way.
 */
using System;
using Microsoft.Practices.Composite.Modularity;

namespace Agilent.CyvaVik.UI.Infrastructure.Modules
{
    public interface IConsoleModule : IModule
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConsoleModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }

        public bool OnDemand { get; set; }

        public bool StartupLoaded { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ConsoleModuleDependencyAttribute : Attribute
    {
        public ConsoleModuleDependencyAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }
    }
}
