/*
 * Collects context menu definitions that modules supply as XAML resources and builds a WPF
 * ContextMenu for a given object on request. RegisterContextMenu loads a ModuleContextMenu and
 * merges its groups by name into the shared group list, so several modules can add items to one
 * group. BuildContextMenu walks the groups in the order they were first registered, keeps the
 * items whose target type fits the object and that agree to be shown, creates a fresh command and
 * MenuItem for each, and puts separators between non-empty groups.
 */
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ContextMenu;
using Agilent.CyvaVik.UI.Services;
using Agilent.CyvaVik.UI.Shell.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Image = System.Windows.Controls.Image;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    /// <summary>
    /// Generates context menue source based on current context
    /// </summary>
    public class ContextMenuService : IContextMenuService
    {
        /// <summary>
        /// Width and height, in device-independent units, of each menu item icon.
        /// </summary>
        private const double ImageSize = 16.0;
        /// <summary>
        /// Groups in the order their name was first registered; that order is the order of the
        /// sections in every built menu.
        /// </summary>
        private readonly System.Collections.Generic.List<ContextMenuGroupViewModel> _groups;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuService" /> class.
        /// </summary>
        public ContextMenuService()
        {
            _groups = new System.Collections.Generic.List<ContextMenuGroupViewModel>();
        }

        #region Implementation of IContextMenuService

        /// <summary>
        /// Registers the context menu.
        /// </summary>
        /// <param name="description">The ressource description.</param>
        public void RegisterContextMenu(ResourceDescription description)
        {
            try
            {
                // The resource path is used as a relative pack URI for Application.LoadComponent.
                var uri = new System.Uri(description.Source.LocalPath, System.UriKind.Relative);
                // "as" yields null when the resource is not a ModuleContextMenu, and Merge then
                // throws.
                var moduleContextMenu = Application.LoadComponent(uri) as ModuleContextMenu;
                Merge(moduleContextMenu);
            }
            catch (Exception ex)
            {
                // Any load or merge failure is only logged, so one bad module definition does not
                // stop the others from registering.
                Logger.Error("Registed context menu", ex);
            }
        }

        /// <summary>
        /// Builds the context menu.
        /// </summary>
        /// <param name="targetItem">The target item.</param>
        /// <returns>
        /// Context menu
        /// </returns>
        /// <exception cref="System.ArgumentNullException">targetItem</exception>
        public ContextMenu BuildContextMenu(object targetItem)
        {
            // The target's runtime type decides which items apply, so a null target cannot be
            // matched.
            if (targetItem == null)
            {
                throw new ArgumentNullException("targetItem");
            }
            var contextMenu = new ContextMenu();
            foreach (ContextMenuGroupViewModel group in _groups)
            {
                System.Collections.Generic.List<ContextMenuItemViewModel> items = group.Items;
                // Items are kept only if the target's type is assignable to the item's Target type
                // and the item's own CanShowItem agrees; items whose command could not be created
                // come back null and are dropped.
                var menuItems = items
                                .Where( item => CanAddCommand(item.Target, targetItem.GetType()))
                                .Where(item => item.CanShowItem(targetItem))
                                .Select(item => CreateMenuItem(item.CommandType, targetItem))
                                .Where(menuItem => menuItem != null).ToArray();
                if (menuItems.Length > 0)
                {
                    foreach (MenuItem menuItem in menuItems)
                    {
                        contextMenu.Items.Add(menuItem);
                    }
                    // A separator follows every non-empty group, e.g. groups with 2, 0 and 1
                    // matching items give a1, a2, separator, c1, separator.
                    contextMenu.Items.Add(new Separator());
                }
            }
            if (contextMenu.Items.Count > 0 )
            {
                // The last entry is always a separator here, so removing it leaves a1, a2,
                // separator, c1 in the example.
                contextMenu.Items.RemoveAt(contextMenu.Items.Count-1); //remove unnecessary separator
            }
            // Returns null rather than an empty menu when no item matched.
            if (contextMenu.Items.Count == 0)
            {
                return null;
            }
            return contextMenu;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns null when the type is not an ICommandPresentation or creating it fails, so the
        /// caller can filter the item out.
        /// </summary>
        private static MenuItem CreateMenuItem(System.Type commandType, object commandParameter)
        {
            MenuItem menuItem = null;
            try
            {
                // A new command is created for every menu build, so the type needs a public
                // parameterless constructor.
                var command = Activator.CreateInstance(commandType) as ICommandPresentation;
                if(command != null)
                {
                    menuItem = new MenuItem
                    {
                        CommandParameter = commandParameter,
                        Icon = LoadImage(command)
                    };
                    // Setting Command lets WPF disable the item whenever the command cannot run
                    // with the target as parameter.
                    menuItem.Command = command;
                    // Header and tooltip are bound to the command's Name and ToolTip, so changes
                    // that the command reports show up in the open menu.
                    menuItem.SetBinding(MenuItem.HeaderProperty, new Binding { Source = menuItem.Command, Path = new System.Windows.PropertyPath("Name") });
                    menuItem.SetBinding(MenuItem.ToolTipProperty, new Binding { Source = menuItem.Command, Path = new System.Windows.PropertyPath("ToolTip") });
                    // The tooltip still shows when the command has disabled the item, so the user
                    // can see why.
                    ToolTipService.SetShowOnDisabled(menuItem, true);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Create context menu command", e);
            }
            return menuItem;
        }

        /// <summary>
        /// Example: an item targeting an interface or base class matches every object that
        /// implements or derives from it.
        /// </summary>
        private static bool CanAddCommand(System.Type itemType, System.Type targetType)
        {
            return itemType.IsAssignableFrom(targetType);
        }

        private static Image LoadImage(IActionPresentation command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            Image image = null;
            try
            {
                // The image is decoded from the command's ImageUri through ResourceHelper.
                image = new Image
                {
                    Source = ResourceHelper.LoadResourceImage(command.ImageUri),
                    Height = ImageSize,
                    Width = ImageSize
                };
            }
            catch (Exception e)
            {
                // A failed image load leaves the icon null, so the item still appears, just
                // without a picture.
                Logger.Error("Load context menu image", e);
            }
            return image;
        }

        private void Merge(ModuleContextMenu moduleContextMenu)
        {
            if (moduleContextMenu == null)
            {
                throw new System.ArgumentNullException("moduleContextMenu");
            }
            // Groups are matched by name only, so a module can add items to a group that another
            // module defined.
            foreach (ContextMenuGroup menuGroup in moduleContextMenu.Groups)
            {
                ContextMenuGroupViewModel group =
                    _groups.FirstOrDefault(item => item.Name == menuGroup.Name);
                // An unknown name becomes a new group at the end of the list.
                if (group == null)
                {
                    group = new ContextMenuGroupViewModel(menuGroup.Name);
                    _groups.Add(group);
                }

                foreach (ContextMenuItem item in menuGroup.Items)
                {
                    group.AddMenuItem(item);
                }
            }
        }

        #endregion
    }
}
