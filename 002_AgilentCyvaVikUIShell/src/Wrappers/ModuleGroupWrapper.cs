/*
 * A module's group in the shell's navigation bar: named after the module's context (ShellView finds
 * the context of the selected group by that name), with the context's header, order and navigation
 * content, which its data template shows.
 */
using Agilent.CyvaVik.UI.Infrastructure;
using Infragistics.Windows.OutlookBar;

namespace Agilent.CyvaVik.UI.Shell.Wrappers
{
    public class ModuleGroupWrapper : OutlookBarGroup
    {
        public ModuleGroupWrapper(ModuleContext context)
        {
            Name = context.Name;
            Header = context.Header ?? context.Name;
            TabIndex = context.Order;
            Content = context.NavigationContent;
        }
    }
}
