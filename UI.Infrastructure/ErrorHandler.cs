/*
 * Reports an error to the user: the exception is logged, a lost server connection goes to the
 * handler that the bootstrapper set (OnConnectionFailure), anything else is shown as an error
 * dialog with the message, the exception's message as details and the exception itself as
 * additional details. An error without an exception is shown with the details given.
 */
using System;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI
{
    public static class ErrorHandler
    {
        /// <summary>Called instead of the error dialog when the exception is a ConnectionFailureException.</summary>
        public static Action<Exception> OnConnectionFailure { get; set; }

        public static void Handle(string message, Exception exception)
        {
            Logger.Error(message, exception);
            var handler = OnConnectionFailure;
            if (exception is ConnectionFailureException && handler != null)
            {
                handler(exception);
                return;
            }
            var text = message != null && message.Contains("{0}") ? string.Format(message, exception.Message) : message;
            ServiceFactory.StandardDialogs.ShowDialog(MessageBoxType.Error, text, MessageBoxMode.Ok, exception.Message, exception.ToString());
        }

        /// <summary>Reports an error that no exception carries.</summary>
        public static void Handle(string message, string details = null)
        {
            Logger.Error(message + " " + details);
            ServiceFactory.StandardDialogs.ShowDialog(MessageBoxType.Error, message, MessageBoxMode.Ok, details, null);
        }
    }
}
