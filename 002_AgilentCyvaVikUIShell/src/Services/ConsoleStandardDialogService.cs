/*
 * Message dialogs of the silent (console) start, where no one answers: each message is written to
 * the console and the log; a confirmation is answered with its safe choice (No or Cancel; OK when OK
 * is the only button).
 */
using System;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class ConsoleStandardDialogService : IStandardDialogService
    {
        public MessageBoxDialogResult ShowDialog(MessageBoxType type, string message, MessageBoxMode mode, string details, string additionalDetails)
        {
            var text = string.IsNullOrEmpty(details) ? message : message + System.Environment.NewLine + details;
            Console.WriteLine("{0}: {1}", type, text);
            Logger.Info("{0}: {1}", type, text);
            if (type != MessageBoxType.Confirmation)
                return MessageBoxDialogResult.Ok;
            switch (mode)
            {
                case MessageBoxMode.Ok:
                    return MessageBoxDialogResult.Ok;
                case MessageBoxMode.YesNo:
                    return MessageBoxDialogResult.No;
                default:
                    return MessageBoxDialogResult.Cancel;
            }
        }
    }
}
