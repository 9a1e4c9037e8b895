/*
 * Maps menu view models to Infragistics ribbon elements. Tabs and groups take only a caption, and
 * menu tools take fixed values plus one button per item. Buttons are wired through WPF bindings so
 * they follow the command view model's name, tooltip and command.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels.Menu;
using Infragistics.Windows.Ribbon;
using System.Windows.Data;

namespace Agilent.CyvaVik.UI.Shell.Layout
{
    class XamRibbonAdapter
    {
        public RibbonTabItem Adapt(MenuTabViewModel tabViewModel)
        {
            var item = new RibbonTabItem
                           {
                               Header = tabViewModel.Caption
                           };

            return item;
        }


        public RibbonGroup Adapt(MenuTabGroupViewModel tabGroupViewModel)
        {
            var item = new RibbonGroup
            {
                Caption = tabGroupViewModel.Caption
            };

            return item;
        }

        /// <summary>
        /// Caption, image and tooltip are copied once, so later changes to the menu view model are
        /// not shown; each item becomes a button through the ButtonTool overload with its own
        /// target.
        /// </summary>
        public MenuTool Adapt(MenuToolViewModel containerViewModel)
        {
            var item = new MenuTool
                           {
                               DataContext = containerViewModel,
                               Caption = containerViewModel.Name,
                               LargeImage = ResourceHelper.LoadResourceImage(containerViewModel.ImageUri),
                               ToolTip = containerViewModel.ToolTip
                           };

            foreach(CommandTargetPair command in containerViewModel.Items)
            {
                var button = Adapt(command.Command, command.Target);

                item.Items.Add(button);
            }

            return item;

        }

        /// <summary>
        /// DataContext, ToolTip, Caption and Command are bound to the view model, while the image
        /// is loaded once. For a view-aware command, the command is attached to the target, which
        /// must be an IViewPart or the cast throws, and the target becomes the command parameter.
        /// </summary>
        public ButtonTool Adapt(ICommandPresentation commandViewModel, object dataSource)
        {
            var tool = new ButtonTool();
            SetBinding(tool, FrameworkElement.DataContextProperty, commandViewModel);
            SetBinding(tool, FrameworkElement.ToolTipProperty, commandViewModel, "ToolTip");
            SetBinding(tool, ButtonTool.CaptionProperty, commandViewModel, "Name");
            tool.LargeImage = ResourceHelper.LoadResourceImage(commandViewModel.ImageUri);
            if (commandViewModel is IViewAwareCommand)
            {
                ((IViewAwareCommand)commandViewModel).AttachTo((IViewPart)dataSource);
                SetBinding(tool, ButtonBase.CommandParameterProperty, dataSource);
            }
            SetBinding(tool, ButtonBase.CommandProperty, commandViewModel);
            return tool;
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty property, object dataSource, string path)
        {
            element.SetBinding(property, new Binding
                                             {
                                                 Path = new PropertyPath(path),
                                                 Source = dataSource
                                             });
        }


        /// <summary>
        /// A binding with a Source and no path yields the source object itself, so the property
        /// receives the view model or target directly.
        /// </summary>
        private static void SetBinding(FrameworkElement element, DependencyProperty property, object dataSource)
        {
            element.SetBinding(property, new Binding{Source = dataSource});
        }
    }
}
