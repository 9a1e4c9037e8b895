/*
 * Collects context menu entries under one group name. Each ContextMenuItem becomes a view model
 * that keeps its name, command type, target type and optional show-condition type. Items stay in
 * the order they were added, and the name works as a key: the first entry added under a name wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.UI.Infrastructure.ContextMenu;

namespace Agilent.CyvaVik.UI.Shell.ViewModels
{
    /// <summary>
    /// Describes a group of context menus.
    /// </summary>
    class ContextMenuGroupViewModel
    {
        /// <summary>
        /// Gets the name of the context menu group.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the context menu items in the same context menu group.
        /// </summary>
        public List<ContextMenuItemViewModel> Items { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuGroupViewModel"/> class.
        /// </summary>
        /// <param name="name">The name of the context menu group</param>
        public ContextMenuGroupViewModel(string name)
        {
            this.Name = name;
            this.Items = new List<ContextMenuItemViewModel>();
        }

        /// <summary>
        /// Add a context menu item.
        /// </summary>
        /// <param name="contextMenuItem">the context menu item instance to be added</param>
        public void AddMenuItem(ContextMenuItem contextMenuItem)
        {
            if (contextMenuItem == null)
            {
                throw new ArgumentNullException("contextMenuItem");
            }

            // A later entry whose name is already present is dropped silently rather than
            // replacing the first. The comparison is ordinal and case-sensitive, so "Open" and
            // "open" both stay.
            var item = this.Items.FirstOrDefault(x => x.Name == contextMenuItem.Name);
            if (item != null)
            {
                return;
            }

            Type targetInfo = contextMenuItem.Target;
            Type commandInfo = contextMenuItem.Command;
            // An entry missing either its target or its command type is skipped without an error,
            // so it never appears in Items.
            if (targetInfo == null || commandInfo == null)
            {
                return;
            }

            this.Items.Add(new ContextMenuItemViewModel
            {
                Name = contextMenuItem.Name,
                CommandType = commandInfo,
                Target = targetInfo,
                CanShow = contextMenuItem.CanShow
            });
        }
    }
}
