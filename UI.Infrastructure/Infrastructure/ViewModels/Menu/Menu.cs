/*
 * The ribbon as modules describe it in XAML (Menu/Ribbon.xaml, root ModuleRibbon) and as the shell
 * builds it: tabs hold groups, groups hold command-target pairs. In a module's description the
 * Target of a pair is the type of view part the command acts on ({x:Type ...}); the shell's
 * ribbon service pairs each command with the view part shown when the target fits it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace Agilent.CyvaVik.UI.Infrastructure.ViewModels.Menu
{
    [ContentProperty("Tabs")]
    public class ModuleRibbon
    {
        public ModuleRibbon()
        {
            Tabs = new List<MenuTabViewModel>();
        }

        public List<MenuTabViewModel> Tabs { get; private set; }
    }

    [ContentProperty("Groups")]
    public class MenuTabViewModel
    {
        public MenuTabViewModel()
        {
            Groups = new List<MenuTabGroupViewModel>();
        }

        public string Id { get; set; }

        public string Caption { get; set; }

        public List<MenuTabGroupViewModel> Groups { get; private set; }

        /// <summary>Removes the groups without items; true when no group is left.</summary>
        public bool ClearUnusedGroups()
        {
            Groups.RemoveAll(group => group.Items.Count == 0);
            return Groups.Count == 0;
        }

        public MenuTabViewModel Clone()
        {
            var clone = new MenuTabViewModel { Id = Id, Caption = Caption };
            clone.Groups.AddRange(Groups.Select(group => group.Clone()));
            return clone;
        }
    }

    [ContentProperty("Items")]
    public class MenuTabGroupViewModel
    {
        public MenuTabGroupViewModel()
        {
            Items = new List<CommandTargetPair>();
        }

        public string Caption { get; set; }

        public List<CommandTargetPair> Items { get; private set; }

        public MenuTabGroupViewModel Clone()
        {
            var clone = new MenuTabGroupViewModel { Caption = Caption };
            clone.Items.AddRange(Items);
            return clone;
        }
    }

    [ContentProperty("Command")]
    public class CommandTargetPair
    {
        public ICommandPresentation Command { get; set; }

        public object Target { get; set; }
    }

    /// <summary>A drop-down of commands in the ribbon; it does nothing itself.</summary>
    [ContentProperty("Items")]
    public class MenuToolViewModel : CommandPresentation
    {
        public MenuToolViewModel()
        {
            Items = new List<CommandTargetPair>();
        }

        public List<CommandTargetPair> Items { get; private set; }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
        }
    }
}
