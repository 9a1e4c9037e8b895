/*
 * Contracts of the shell's presentation: a view part is what the shell shows in its main region (a
 * region view model) and the target that ribbon and context-menu commands act on; a command
 * presentation is a command with the name, tooltip and image that a ribbon button or menu item
 * shows; a view-aware command follows the view part it is attached to.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    public interface IViewPart : INotifyPropertyChanged, IDisposable
    {
        string Title { get; }
    }

    public interface IActionPresentation : INotifyPropertyChanged
    {
        string Name { get; }

        string ToolTip { get; }

        Uri ImageUri { get; }
    }

    public interface ICommandPresentation : ICommand, IActionPresentation
    {
    }

    public interface IViewAwareCommand
    {
        void AttachTo(IViewPart viewPart);
    }

    /// <summary>A view whose help topic the context help opens.</summary>
    public interface IHelpContent
    {
        int HelpTopicId { get; }
    }

    /// <summary>A view model that is given its data after it was created.</summary>
    public interface IInitializable
    {
        void Initialize(object initData);
    }
}
