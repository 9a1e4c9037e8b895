/*
 * Stand-in for the module description types of the Composite Application Library (Prism CAL 2),
 * namespace Microsoft.Practices.Composite.Modularity: the module contract, the attributes a
 * module class carries (read by name by the shell's DirectoryModuleCatalog), the description of
 * one module (serializable, since the catalog builds it in a child AppDomain), its state and
 * initialization mode, and the exception that wraps a failure while a module initializes.
 */
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }

        public bool OnDemand { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    public enum ModuleState
    {
        NotStarted,
        Initializing,
        Initialized
    }

    [Serializable]
    public class ModuleInfo
    {
        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
            DependsOn = new Collection<string>();
        }

        public string ModuleName { get; set; }

        /// <summary>Assembly-qualified name of the module class.</summary>
        public string ModuleType { get; set; }

        /// <summary>Location (a file URI or path) of the assembly that holds the module class.</summary>
        public string Ref { get; set; }

        public Collection<string> DependsOn { get; private set; }

        public InitializationMode InitializationMode { get; set; }

        public ModuleState State { get; set; }
    }

    [Serializable]
    public class ModuleInitializeException : Exception
    {
        public ModuleInitializeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
