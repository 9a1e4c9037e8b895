/*
 * Message dialogs: a service shows one dialog of a type; the extension methods are the forms the
 * callers use.
 */
using Agilent.CyvaVik.UI.Controls;

namespace Agilent.CyvaVik.UI.Infrastructure.Services
{
    public interface IStandardDialogService
    {
        MessageBoxDialogResult ShowDialog(MessageBoxType type, string message, MessageBoxMode mode, string details, string additionalDetails);
    }
}

namespace Agilent.CyvaVik.UI.Infrastructure
{
    using Agilent.CyvaVik.UI.Infrastructure.Services;

    public static class StandardDialogServiceExtensions
    {
        /// <summary>The message is formatted with <paramref name="args"/> when any are given.</summary>
        public static void ShowInformationDialog(this IStandardDialogService service, string message, params object[] args)
        {
            var text = args == null || args.Length == 0 ? message : string.Format(message, args);
            service.ShowDialog(MessageBoxType.Information, text, MessageBoxMode.Ok, null, null);
        }

        public static void ShowDetailedInformationDialog(this IStandardDialogService service, string message, string details)
        {
            service.ShowDialog(MessageBoxType.Information, message, MessageBoxMode.Ok, details, null);
        }

        public static void ShowWarningDialog(this IStandardDialogService service, string message, string details = null)
        {
            service.ShowDialog(MessageBoxType.Warning, message, MessageBoxMode.Ok, details, null);
        }

        /// <summary>The message is formatted with <paramref name="args"/> when any are given.</summary>
        public static MessageBoxDialogResult ShowConfirmationDialog(this IStandardDialogService service, MessageBoxMode mode, string message, params object[] args)
        {
            var text = args == null || args.Length == 0 ? message : string.Format(message, args);
            return service.ShowDialog(MessageBoxType.Confirmation, text, mode, null, null);
        }
    }
}
