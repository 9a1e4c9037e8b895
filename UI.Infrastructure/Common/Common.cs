/*
 * Small shared pieces of the desktop client: the names of the modules' navigation tabs and the
 * Refresh extension that redraws an element at once.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Agilent.CyvaVik.UI.Common
{
    public static class TabNames
    {
        /// <summary>The navigation group that the shell selects when the user has none saved.</summary>
        public const string Instruments = "Instruments";
    }

    public static class ExtensionMethods
    {
        /// <summary>Lets the element's dispatcher run its layout and rendering now, so a change shows before the caller goes on.</summary>
        public static void Refresh(this UIElement element)
        {
            element.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
        }
    }
}
