/*
 * Stand-in for Infragistics.Windows.OutlookBar.XamOutlookBar and OutlookBarGroup (Infragistics
 * WPF controls), over a WPF TabControl with its tabs at the bottom: Groups is the list of groups
 * shown, SelectedGroup the selected one. Every change of the selection, by a click or through
 * SelectedGroup, first raises SelectedGroupChanging; a handler that sets Cancel gets the previous
 * group selected again.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Infragistics.Windows.OutlookBar.Events;

namespace Infragistics.Windows.OutlookBar
{
    public class XamOutlookBar : TabControl
    {
        bool _reverting;

        public XamOutlookBar()
        {
            Groups = new ObservableCollection<OutlookBarGroup>();
            ItemsSource = Groups;
            TabStripPlacement = Dock.Bottom;
        }

        public event EventHandler<SelectedGroupChangingEventArgs> SelectedGroupChanging;

        public ObservableCollection<OutlookBarGroup> Groups { get; private set; }

        public OutlookBarGroup SelectedGroup
        {
            get { return SelectedItem as OutlookBarGroup; }
            set { SelectedItem = value; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!_reverting)
            {
                var current = e.RemovedItems.Count > 0 ? e.RemovedItems[0] as OutlookBarGroup : null;
                var args = new SelectedGroupChangingEventArgs(current, SelectedGroup);
                var handler = SelectedGroupChanging;
                if (handler != null)
                    handler(this, args);
                if (args.Cancel)
                {
                    _reverting = true;
                    try
                    {
                        SelectedItem = current;
                    }
                    finally
                    {
                        _reverting = false;
                    }
                    return;
                }
            }
            base.OnSelectionChanged(e);
        }
    }

    public class OutlookBarGroup : TabItem
    {
    }
}
