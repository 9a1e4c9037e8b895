/*
 * Builds the shell's ribbon from the modules' ribbon descriptions (ModuleRibbon XAML): tabs with the
 * same id and groups with the same caption are merged. For each view part shown, the ribbon gets
 * the commands whose target type fits that view part, paired with it (and the commands without a
 * target); tabs and groups left empty are dropped. The first ribbon is built once all modules are
 * loaded.
 */
using System;
using System.Linq;
using System.Windows;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels.Menu;
using Agilent.CyvaVik.UI.Shell.Layout;
using Agilent.CyvaVik.UI.Shell.ViewModels;
using Agilent.CyvaVik.UI.Shell.Views;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class RibbonService : IRibbonService
    {
        readonly RibbonViewModel _definition = new RibbonViewModel();
        RibbonBuilder _builder;

        public RibbonService()
        {
            ServiceFactory.Events.GetEvent<ModulesLoadedEvent>().Subscribe(OnModulesLoaded);
        }

        public void RegisterRibbon(ResourceDescription description)
        {
            var ribbon = (ModuleRibbon)Application.LoadComponent(new Uri(description.Source.LocalPath, UriKind.Relative));
            foreach (var tab in ribbon.Tabs)
            {
                var target = _definition.AddTab(tab.Id, tab.Caption);
                foreach (var group in tab.Groups)
                {
                    var existing = target.Groups.FirstOrDefault(item => item.Caption == group.Caption);
                    if (existing == null)
                        target.Groups.Add(group);
                    else
                        existing.Items.AddRange(group.Items);
                }
            }
        }

        void OnModulesLoaded(object payload)
        {
            Show(ServiceFactory.Get<ShellView>().MainContent);
        }

        /// <summary>Rebuilds the ribbon for the view part shown (null for none).</summary>
        public void Show(IViewPart viewPart)
        {
            var model = _definition.Clone();
            foreach (var group in model.Tabs.SelectMany(tab => tab.Groups))
            {
                var items = group.Items.Where(item => Fits(item, viewPart)).Select(item => Pair(item, viewPart)).ToList();
                group.Items.Clear();
                group.Items.AddRange(items);
            }
            model.CleanUp();
            if (_builder == null)
                _builder = new RibbonBuilder(ServiceFactory.Get<ShellView>().Ribbon);
            _builder.ReBuild(model);
        }

        static bool Fits(CommandTargetPair item, IViewPart viewPart)
        {
            var type = item.Target as Type;
            return type == null || type.IsInstanceOfType(viewPart);
        }

        static CommandTargetPair Pair(CommandTargetPair item, IViewPart viewPart)
        {
            var menu = item.Command as MenuToolViewModel;
            if (menu == null)
                return new CommandTargetPair { Command = item.Command, Target = viewPart };
            var pairedMenu = new MenuToolViewModel { Name = menu.Name, ToolTip = menu.ToolTip, ImageUri = menu.ImageUri };
            pairedMenu.Items.AddRange(menu.Items.Where(entry => Fits(entry, viewPart)).Select(entry => Pair(entry, viewPart)));
            return new CommandTargetPair { Command = pairedMenu, Target = viewPart };
        }
    }
}
