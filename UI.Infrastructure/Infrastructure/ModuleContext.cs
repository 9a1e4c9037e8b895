/*
 * What the shell knows of a module that has a group in the navigation bar: the module registers its
 * context in ServiceFactory under its Name; once the modules are loaded, the shell gives each
 * registered context a navigation group of that name, with the context's header and the content
 * that the group shows (through its data template). Order sorts the groups.
 */
namespace Agilent.CyvaVik.UI.Infrastructure
{
    public abstract class ModuleContext
    {
        protected ModuleContext(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Header { get; set; }

        public object NavigationContent { get; set; }

        public int Order { get; set; }
    }
}
