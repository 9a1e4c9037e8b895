/*
 * Maps a message type to the matching TallalorMessageBox call, passing details to every type but
 * only passing additional details for errors. Only confirmations return the user's choice;
 * warning, information and error dialogs always report Ok.
 */
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    /// <summary>
    /// Standard dialog service that supports additional details
    /// </summary>
    /// <seealso cref="Agilent.CyvaVik.UI.Infrastructure.Services.IStandardDialogService" />
    public class AdvancedStandardDialogService: IStandardDialogService
    {
        /// <summary>
        /// Shows the specified additional details.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="message">The main message.</param>
        /// <param name="mode">The mode is only relevant for confirmation message type.</param>
        /// <param name="details">The details (may be hided in the local settings).</param>
        /// <param name="additionalDetails">The additional details (only passed on for error messages).</param>
        /// <returns></returns>
        public MessageBoxDialogResult ShowDialog(MessageBoxType type, string message, MessageBoxMode mode, string details, string additionalDetails)
        {
            switch (type)
            {
                case MessageBoxType.Warning:
                    TallalorMessageBox.Warning(message, details);
                    break;
                case MessageBoxType.Information:
                    TallalorMessageBox.Information(message, details);
                    break;
                case MessageBoxType.Error:
                    TallalorMessageBox.Error(message, details, additionalDetails);
                    break;
                case MessageBoxType.Confirmation:
                    // The mode picks the buttons offered, and the returned result is the button
                    // the user chose.
                    return TallalorMessageBox.Confirmation(mode, message, details);
                default:
                    // Any MessageBoxType value not listed here throws instead of showing a dialog.
                    throw new System.NotSupportedException("dialog type is not supported");
            }
            // Reached only after warning, information or error, whose dialogs give no choice.
            return MessageBoxDialogResult.Ok;
        }
    }
}
