/*
 * Lays out the shell window: Show puts a view part in the main region (the one shown before is
 * disposed) and has the ribbon rebuilt for it. Once the modules are loaded, each module context
 * registered in ServiceFactory gets its group in the navigation bar. Close, when the application
 * ends, clears the ribbon's bindings, disposes the view part shown and closes the window if it is
 * still open.
 */
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Shell.Layout;
using Agilent.CyvaVik.UI.Shell.Views;
using Agilent.CyvaVik.UI.Shell.Wrappers;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class LayoutService : ILayoutService
    {
        public LayoutService()
        {
            ServiceFactory.Events.GetEvent<ModulesLoadedEvent>().Subscribe(OnModulesLoaded);
        }

        static ShellView Shell
        {
            get { return ServiceFactory.Get<ShellView>(); }
        }

        public void Show(IViewPart viewPart)
        {
            var shell = Shell;
            var previous = shell.MainContent;
            shell.MainContent = viewPart;
            if (previous != null && previous != viewPart)
                previous.Dispose();
            var ribbon = ServiceFactory.Get<IRibbonService>() as RibbonService;
            if (ribbon != null)
                ribbon.Show(viewPart);
        }

        void OnModulesLoaded(object payload)
        {
            var groups = Shell.NavigationBar.Groups;
            foreach (var context in ServiceFactory.GetAll<ModuleContext>())
                groups.Add(new ModuleGroupWrapper(context));
        }

        public void Close()
        {
            var shell = Shell;
            RibbonBuilder.CleanUp(shell.Ribbon);
            var viewPart = shell.MainContent;
            shell.MainContent = null;
            if (viewPart != null)
                viewPart.Dispose();
            if (shell.IsLoaded)
                shell.Close();
        }
    }
}
