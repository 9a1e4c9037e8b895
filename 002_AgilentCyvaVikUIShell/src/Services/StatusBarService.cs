/*
 * The shell's status bar: the signed-in user's text in the shell's status bar grid.
 */
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Shell.Views;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class StatusBarService : IStatusBarService
    {
        readonly SecurityStatusBar _security = new SecurityStatusBar();

        public StatusBarService()
        {
            ServiceFactory.Get<ShellView>().StatusBarGrid.Children.Add(_security);
        }

        /// <summary>Shows the signed-in user's text.</summary>
        public void RegisterSecurityStatusBar(string text)
        {
            _security.SecurityText.Text = text;
        }
    }
}
