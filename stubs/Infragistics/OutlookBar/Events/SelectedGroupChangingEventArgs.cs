/*
 * Stand-in for Infragistics.Windows.OutlookBar.Events.SelectedGroupChangingEventArgs (Infragistics
 * WPF controls): the group being left, the group being selected, and Cancel to keep the old one.
 */
using System.ComponentModel;

namespace Infragistics.Windows.OutlookBar.Events
{
    public class SelectedGroupChangingEventArgs : CancelEventArgs
    {
        public SelectedGroupChangingEventArgs(OutlookBarGroup currentSelectedOutlookBarGroup, OutlookBarGroup newSelectedOutlookBarGroup)
        {
            CurrentSelectedOutlookBarGroup = currentSelectedOutlookBarGroup;
            NewSelectedOutlookBarGroup = newSelectedOutlookBarGroup;
        }

        public OutlookBarGroup CurrentSelectedOutlookBarGroup { get; private set; }

        public OutlookBarGroup NewSelectedOutlookBarGroup { get; private set; }
    }
}
