/*
 * Turns a ribbon view model into Infragistics ribbon tabs, groups and tools, using
 * XamRibbonAdapter for each element, and replaces the ribbon's tabs with the result. The static
 * CleanUp walks the same tab, group and tool tree to clear the data bindings the adapter set on
 * buttons, including buttons nested in menu tools.
 */
using System.Collections.Generic;
using Infragistics.Windows.Ribbon;
using System.Windows.Data;

namespace Agilent.CyvaVik.UI.Shell.Layout
{
    class RibbonBuilder
    {
        private readonly XamRibbon _ribbon;
        /// <summary>
        /// The adapter has no fields, so one instance serves every rebuild.
        /// </summary>
        private readonly XamRibbonAdapter _adapter;

        public RibbonBuilder(XamRibbon ribbon)
        {
            _ribbon = ribbon;
            _adapter = new XamRibbonAdapter();
        }

        //This function should be called before the ribbon is deleted
        public static void CleanUp(XamRibbon ribbon)
        {
            foreach (RibbonTabItem item in ribbon.Tabs)
            {
                foreach (RibbonGroup group in item.RibbonGroups)
                {
                    foreach (var tool in group.Items)
                    {
                        RemoveBinding(tool);
                    }
                }
            }
        }

        /// <summary>
        /// Only ButtonTool bindings are cleared; for a MenuTool it recurses into the menu's items
        /// because those buttons carry the bindings, while the MenuTool's own values are set
        /// directly rather than bound. Other item types are ignored.
        /// </summary>
        private static void RemoveBinding(object groupItem)
        {
            if (groupItem is ButtonTool)
            {
                ButtonTool tool = (ButtonTool) groupItem;
                BindingOperations.ClearAllBindings(tool);
                return;
            }
            
            if (groupItem is MenuTool)
            {
                MenuTool menu = (MenuTool) groupItem;
                foreach(var cmd in menu.Items)
                {
                    RemoveBinding(cmd);
                }
            }

        }
        /// <summary>
        /// All new tabs are built first and only then is the ribbon cleared and refilled, so if an
        /// adapter call throws, the old tabs stay in place.
        /// </summary>
        public void ReBuild(ViewModels.RibbonViewModel model)
        {

            IList<RibbonTabItem> tabItems = new List<RibbonTabItem>();

            foreach (var ribbonTab in model.Tabs)
            {
                var tabItem = _adapter.Adapt(ribbonTab);
                foreach (var ribbonGroup in ribbonTab.Groups)
                {
                    var group = _adapter.Adapt(ribbonGroup);
                    foreach (var commandPair in ribbonGroup.Items)
                    {
                        var command = commandPair.Command;
                        // Menu view models become drop-down MenuTools whose buttons come from
                        // their own items; every other command becomes a ButtonTool that uses the
                        // pair's Target as its data source.
                        if (command is Infrastructure.ViewModels.Menu.MenuToolViewModel)
                        {
                            var menu = _adapter.Adapt((Infrastructure.ViewModels.Menu.MenuToolViewModel)command);
                            group.Items.Add(menu);
                            // Both kinds may shrink to normal image-and-text size and grow to
                            // large, which lets the ribbon resize them as the available width
                            // changes.
                            RibbonGroup.SetMinimumSize(menu, RibbonToolSizingMode.ImageAndTextNormal);
                            RibbonGroup.SetMaximumSize(menu, RibbonToolSizingMode.ImageAndTextLarge);
                        }
                        else
                        {
                            var dataSource = commandPair.Target;
                            var button = _adapter.Adapt(command, dataSource);
                            group.Items.Add(button);
                            RibbonGroup.SetMinimumSize(button, RibbonToolSizingMode.ImageAndTextNormal);
                            RibbonGroup.SetMaximumSize(button, RibbonToolSizingMode.ImageAndTextLarge);
                        }
                        
                        
                    }
                    tabItem.RibbonGroups.Add(group);
                }
                tabItems.Add(tabItem);
            }
            _ribbon.Tabs.Clear();
            foreach (var tab in tabItems)
            {

                _ribbon.Tabs.Add(tab);
            }
        }
    }
}
