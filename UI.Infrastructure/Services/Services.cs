/*
 * Shell services that modules use to extend what others show: context menus built from the
 * modules' descriptions, and view part extensions registered under an application key.
 */
namespace Agilent.CyvaVik.UI.Services
{
    public interface IContextMenuService
    {
    }

    /// <summary>Something that one module adds to a view part of another.</summary>
    public interface IViewPartExtension
    {
    }

    public interface IExtensionService
    {
    }
}
