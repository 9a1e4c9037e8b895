/*
 * Reads the process start arguments into a startup mode and a list of parameter values, and
 * records the folder and full path of the running executable. Everything is parsed once in the
 * constructor; the properties only expose the result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    /// <summary>
    ///     This service treats command line arguments
    /// </summary>
    public class CommandLineService : ICommandLineService
    {
        /// <summary>Gets current startup mode</summary>
        /// <value>Startup mode</value>
        public StartupModeEnum StartupMode { get; private set; }

        /// <summary>Gets all parameters specified to the command line</summary>
        /// <value>Values of the all parameters specified to the command line</value>
        public List<string> Parameters { get; private set; }

        /// <summary>Gets current working at the startup.</summary>
        /// <value>Working directory.</value>
        public string WorkingDirectory { get; private set; }

        /// <summary>Gets the path of the application.</summary>
        /// <value>Path</value>
        public string TargetPath { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineService" /> class.
        /// </summary>
        /// <param name="e">The <see cref="StartupEventArgs" /> instance containing the event data.</param>
        public CommandLineService(StartupEventArgs e)
        {
            // Parameters is never null, even when no arguments are given.
            Parameters = new List<string>();
            // Stays Nothing unless a "-console" argument is found.
            StartupMode = StartupModeEnum.Nothing;
            // If the main module is null, WorkingDirectory and TargetPath stay null.
            var module = Process.GetCurrentProcess().MainModule;
            if (module != null)
            {
                // WorkingDirectory is the executable's folder, not the process's current
                // directory.
                WorkingDirectory = Path.GetDirectoryName(module.FileName);
                // Joins the folder and file name back together, giving the executable's full path.
                TargetPath = Path.Combine(WorkingDirectory, Path.GetFileName(module.FileName));
            }
            if (e != null && e.Args != null)
            {
                CommandLineParse(e.Args);
            }
        }

        private void CommandLineParse(string[] args)
        {
            // Arguments other than "-console" and "-param" are skipped silently.
            for (int i = 0, max = args.Length; i < max; i++)
            {
                string currentArg = args[i];
                // The match ignores case, so "-Console" and "-CONSOLE" also select the console
                // mode.
                if (String.Compare(currentArg, "-console", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    StartupMode = StartupModeEnum.OpenConsoleWindow;
                }
                else if (String.Compare(currentArg, "-param", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // "-param" consumes the next argument as its value; e.g. "-param a -console
                    // -param" gives Parameters ["a"] and OpenConsoleWindow, while the trailing
                    // "-param" with no value is dropped.
                    i++;
                    if (i < max)
                    {
                        string value = args[i];
                        Parameters.Add(value);
                        Logger.Info(string.Format("Command line parameter: {0}", value));
                    }
                }
            }
        }
    }
}
