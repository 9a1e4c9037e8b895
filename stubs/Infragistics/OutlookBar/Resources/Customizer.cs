/*
 * Stand-in for Infragistics.Windows.OutlookBar.Resources.Customizer (Infragistics WPF controls):
 * the shell hands it replacement texts for the navigation bar, keyed by resource name. The
 * stand-in bar has no built-in texts to replace, so the texts are only kept here.
 */
using System.Collections.Generic;

namespace Infragistics.Windows.OutlookBar.Resources
{
    public static class Customizer
    {
        static readonly Dictionary<string, string> CustomizedStrings = new Dictionary<string, string>();

        public static void SetCustomizedString(string name, string customizedValue)
        {
            lock (CustomizedStrings)
                CustomizedStrings[name] = customizedValue;
        }
    }
}
