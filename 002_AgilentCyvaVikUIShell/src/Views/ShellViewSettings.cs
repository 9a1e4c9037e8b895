/*
 * Plain data holder for window size, position and state, stored in user configuration on close and
 * reapplied in ShellView.Initialize.
 */
using System.Windows;
using System.Windows.Input;

namespace Agilent.CyvaVik.UI.Shell.Views
{
    public class ShellViewSettings
    {
        public const string Key = "ShellViewSettings";

        public double Width { get; set; }

        public double Height { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }

        public System.Windows.WindowState WindowState { get; set; }
    }
}
