/*
 * A module's context menus as it describes them in XAML (root ModuleContextMenu): named groups of
 * items; an item names its command type, the type of object it applies to and, optionally, the type
 * of an ICommandPredicate that decides whether it is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Agilent.CyvaVik.UI.Infrastructure.ContextMenu
{
    [ContentProperty("Groups")]
    public class ModuleContextMenu
    {
        public ModuleContextMenu()
        {
            Groups = new List<ContextMenuGroup>();
        }

        public List<ContextMenuGroup> Groups { get; private set; }
    }

    [ContentProperty("Items")]
    public class ContextMenuGroup
    {
        public ContextMenuGroup()
        {
            Items = new List<ContextMenuItem>();
        }

        public string Name { get; set; }

        public List<ContextMenuItem> Items { get; private set; }
    }

    public class ContextMenuItem
    {
        public string Name { get; set; }

        public Type Command { get; set; }

        public Type Target { get; set; }

        public Type CanShow { get; set; }
    }
}
