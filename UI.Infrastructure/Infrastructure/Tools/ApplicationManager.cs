/*
 * Ends or restarts the running application: ShutdownApplication shuts the WPF application down on
 * its dispatcher; RestartApplication starts the same program with the same arguments first.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Agilent.CyvaVik.UI.Infrastructure.Tools
{
    public static class ApplicationManager
    {
        public static void ShutdownApplication()
        {
            var application = Application.Current;
            if (application == null)
                return;
            if (application.Dispatcher.CheckAccess())
                application.Shutdown();
            else
                application.Dispatcher.BeginInvoke(new Action(application.Shutdown));
        }

        public static void RestartApplication()
        {
            var arguments = System.Environment.GetCommandLineArgs().Skip(1).Select(argument => "\"" + argument + "\"");
            Process.Start(Process.GetCurrentProcess().MainModule.FileName, string.Join(" ", arguments));
            ShutdownApplication();
        }
    }
}
