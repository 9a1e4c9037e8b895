/*
 * Holds the shared commands for opening the help file, a help topic and the About box. The help
 * file name comes from the resources and is checked for existence once, when the single instance
 * is first requested; both help commands stay disabled when the name is empty or the file is
 * missing. Help opens through Windows Forms, either at its table of contents or at a topic id
 * given as the command parameter.
 */
using System.Windows.Input;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Shell.Properties;

namespace Agilent.CyvaVik.UI.Shell
{
    internal class ApplicationHelp
    {
        public ICommand HelpCommand { get; private set; }

        public ICommand ContextHelpCommand { get; private set; }

        public ICommand AboutCommand { get; private set; }

        private readonly string _filename;
        /// <summary>
        /// Decided once in the constructor; a help file created later is not picked up without a
        /// restart.
        /// </summary>
        private readonly bool _canShowHelp;

        private static ApplicationHelp _current;
        public static ApplicationHelp Current
        {
            // The instance is created on first access and reused by every later caller.
            get { return _current ?? (_current = new ApplicationHelp()); }
        }

        private ApplicationHelp()
        {
            _filename = Resources.Settings_ApplicationHelpFilename;
            if (!string.IsNullOrEmpty(_filename))
            {
                // A relative file name is checked against the process's current directory.
                _canShowHelp = System.IO.File.Exists(_filename);
            }
            HelpCommand = new RelayCommand(ShowHelp, CanShowHelp);
            // The command parameter is the topic id, and the command can run only when one is
            // given.
            ContextHelpCommand = new RelayCommand<object>(ShowHelp, CanShowContextHelp);
            AboutCommand = new RelayCommand(ShowAbout);
        }

        public void ShowHelp(object topicId)
        {
            if (!CanShowHelp(topicId))
            {
                return;
            }

            // With no topic the help opens at its table of contents; otherwise the topic id is
            // sent as text, e.g. 42 becomes "42".
            if (topicId == null)
            {
                System.Windows.Forms.Help.ShowHelp(null, _filename, System.Windows.Forms.HelpNavigator.TableOfContents);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, _filename, System.Windows.Forms.HelpNavigator.TopicId, topicId.ToString());
            }
        }

        private bool CanShowHelp(object parameter)
        {
            return _canShowHelp;
        }

        private bool CanShowContextHelp(object topicId)
        {
            return topicId != null && CanShowHelp(topicId);
        }

        /// <summary>
        /// Opens the help at its table of contents, the same as passing a null topic.
        /// </summary>
        public void ShowHelp()
        {
            ShowHelp(null);
        }

        public static void ShowAbout()
        {
            // The About text holds the application name and then the full product version, shown
            // through the standard information dialog.
            var aboutMessage = string.Format("{0}\n\r{1}", UIElements.ApplicationName , Agilent.CyvaVik.UI.Environment.ApplicationInfo.Current.GetFullProductVersion());
            ServiceFactory.StandardDialogs.ShowInformationDialog(aboutMessage);
        }
    }
}
