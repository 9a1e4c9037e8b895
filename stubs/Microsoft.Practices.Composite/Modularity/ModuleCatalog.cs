/*
 * Stand-in for the module catalog of the Composite Application Library (Prism CAL 2),
 * namespace Microsoft.Practices.Composite.Modularity. The catalog holds ModuleInfo items; a
 * derived catalog (the shell's DirectoryModuleCatalog) fills them in InnerLoad, which runs once,
 * when the module manager initializes the catalog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        bool _loaded;

        public ModuleCatalog()
        {
            Items = new Collection<ModuleInfo>();
        }

        public Collection<ModuleInfo> Items { get; private set; }

        public IEnumerable<ModuleInfo> Modules
        {
            get { return Items; }
        }

        public virtual void Initialize()
        {
            if (_loaded)
                return;
            _loaded = true;
            InnerLoad();
        }

        protected virtual void InnerLoad()
        {
        }
    }
}
