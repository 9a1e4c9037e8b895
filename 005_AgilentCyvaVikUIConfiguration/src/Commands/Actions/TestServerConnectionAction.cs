/*
 * Tests the server of a servers-list entry: whether it answers at its address (and with a version
 * this client works with), and which version it runs.
 */
using System;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands.Actions
{
    public class TestServerConnectionAction
    {
        public bool CanExecuteAction(ServerItemViewModel server)
        {
            return server != null && !string.IsNullOrEmpty(server.Address);
        }

        public void ExecuteAction(ServerItemViewModel server)
        {
            try
            {
                Connection.Test(new Uri(server.Address), true);
                UpdateVersion(server);
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.ServerIsAvailable);
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(string.Format(Errors.ServerConnectionTestFailed, server.Address), ex);
            }
        }

        /// <summary>
        /// Shows the version of the server in the entry; a server that does not answer leaves it as it is.
        /// </summary>
        public static void UpdateVersion(ServerItemViewModel server)
        {
            try
            {
                server.Version = Connection.GetServerInfo(new Uri(server.Address)).Version;
            }
            catch (Exception ex)
            {
                Logger.Warning(Errors.FailedToUpdateServerVersion + " {0}", ex.Message);
            }
        }
    }
}
