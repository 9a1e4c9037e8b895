/*
 * Shell services that modules use to extend what others show: context menus built from the
 * modules' descriptions, and view part extensions registered under an application key.
 */
using System.Windows.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Services
{
    public interface IContextMenuService
    {
        /// <summary>Adds the groups of a module's ModuleContextMenu XAML.</summary>
        void RegisterContextMenu(ResourceDescription description);

        /// <summary>The context menu for the object, or null when no item applies to it.</summary>
        ContextMenu BuildContextMenu(object targetItem);
    }

    /// <summary>Something that one module adds to a view part of another.</summary>
    public interface IViewPartExtension
    {
    }

    public interface IExtensionService
    {
        void RegisterExtension<TViewPartExtension, TViewPartExtensionInstance>(string applicationKey)
            where TViewPartExtension : class, IViewPartExtension
            where TViewPartExtensionInstance : TViewPartExtension;

        void RegisterExtension<TViewPartExtension>(string applicationKey, TViewPartExtension instance)
            where TViewPartExtension : class, IViewPartExtension;

        /// <summary>The extension registered under the key, or null.</summary>
        TViewPartExtension GetExtension<TViewPartExtension>(string applicationKey)
            where TViewPartExtension : class, IViewPartExtension;
    }
}
