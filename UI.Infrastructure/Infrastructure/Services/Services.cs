/*
 * The services that the shell registers in ServiceFactory and that the modules use.
 */
using System;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Infrastructure.Services
{
    /// <summary>
    /// How the application was started. The command line's -console (OpenConsoleWindow) is the
    /// silent mode in which the shell loads the modules without a main window, so both names are one
    /// value.
    /// </summary>
    public enum StartupModeEnum
    {
        Nothing,
        OpenConsoleWindow,
        SilentMode = OpenConsoleWindow,
        Full,
        ConsoleOnly,
        EBenchAdvancement
    }

    public interface ICommandLineService
    {
    }

    /// <summary>Shows view parts in the shell's main region.</summary>
    public interface ILayoutService
    {
        void Show(IViewPart viewPart);

        /// <summary>Takes down the shell's layout when the application ends.</summary>
        void Close();
    }

    /// <summary>Thrown when a view cannot be shown.</summary>
    [Serializable]
    public class LayoutException : Exception
    {
        public LayoutException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Takes the ribbon tabs, groups and commands that a module describes in XAML (a ModuleRibbon).</summary>
    public interface IRibbonService
    {
        void RegisterRibbon(ResourceDescription description);
    }

    /// <summary>Merges a module's resource dictionary (its data templates) into the application's resources.</summary>
    public interface IResourceService
    {
        void AddResource(ResourceDescription description);
    }

    public interface IMessageStatusService
    {
    }

    public interface IProgressStatusService
    {
    }

    public interface ISecurityStatusService
    {
    }

    public interface IStatusBarService : IMessageStatusService, IProgressStatusService, ISecurityStatusService
    {
    }

    /// <summary>Watches the user's input and locks the application after the idle time that the security policy sets.</summary>
    public interface IActivityService
    {
        void Lock();
    }

    public interface IUserDialogService
    {
        /// <summary>Shows the dialog view model in a modal window; true when it was closed with a positive result.</summary>
        bool ShowModalWindow(DialogContentViewModel viewModel);
    }

    /// <summary>The service mode that the configuration module registers (ServiceModeContainer); it has no members yet.</summary>
    public interface IServiceMode
    {
    }

    /// <summary>Runs work away from the UI thread while a progress window is shown.</summary>
    public interface ILongOperationService
    {
        bool IsActive { get; }

        /// <summary>Runs <paramref name="work"/> in the background, then hands its result or its exception to the UI thread.</summary>
        void LongOperationInDialogWindow<T>(Func<T> work, Action<T> showResult, Action<Exception> showError);

        /// <summary>Drops the running operation: its result is not shown.</summary>
        void Cancel();
    }
}
