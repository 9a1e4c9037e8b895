/*
 * Replaces the built-in interface strings of the Infragistics OutlookBar with texts from the
 * UIElements resources, keyed by the resource names the control's Customizer uses. Each call maps
 * one control key to one localized string, and keys not listed keep the control's default text.
 */
using Infragistics.Windows.OutlookBar.Resources;

namespace Agilent.CyvaVik.UI.Shell
{
    public static class OutlookBarLocalization
    {
        /// <summary>
        /// UIElements values are read at the moment of the call and handed to the Customizer as
        /// strings, so text that changes afterwards needs another call to Localize before the
        /// navigation bar shows it.
        /// </summary>
        public static void Localize()
        {
            Customizer.SetCustomizedString("AddOrRemoveButtonsMenuItemHeader", UIElements.AddOrRemoveButtonsMenuItemHeader);
            Customizer.SetCustomizedString("MinimizeButtonExpandTooltip", UIElements.MinimizeButtonExpandTooltip);
            Customizer.SetCustomizedString("MinimizeButtonMinimizeTooltip", UIElements.MinimizeButtonMinimizeTooltip);
            Customizer.SetCustomizedString("NavigationAreaOptionsMenuItemHeader", UIElements.NavigationAreaOptionsMenuItemHeader);
            Customizer.SetCustomizedString("NavigationPaneMinimizedText", UIElements.NavigationPaneMinimizedText);
            Customizer.SetCustomizedString("NavigationPaneMinimizedTooltip", UIElements.NavigationPaneMinimizedTooltip);
            Customizer.SetCustomizedString("NavigationPaneOptionsControlCancelButton", UIElements.NavigationPaneOptionsControlCancelButton);
            Customizer.SetCustomizedString("NavigationPaneOptionsControlMoveDownButton", UIElements.NavigationPaneOptionsControlMoveDownButton);
            Customizer.SetCustomizedString("NavigationPaneOptionsControlMoveUpButton", UIElements.NavigationPaneOptionsControlMoveUpButton);
            Customizer.SetCustomizedString("NavigationPaneOptionsControlOkButton", UIElements.NavigationPaneOptionsControlOkButton);
            Customizer.SetCustomizedString("NavigationPaneOptionsControlOrderLabel", UIElements.NavigationPaneOptionsControlOrderLabel);
            Customizer.SetCustomizedString("NavigationPaneOptionsControlResetButton", UIElements.NavigationPaneOptionsControlResetButton);
            Customizer.SetCustomizedString("NavigationPaneOptionsDialogTitle", UIElements.NavigationPaneOptionsDialogTitle);
            Customizer.SetCustomizedString("OverflowMenuButtonTooltip", UIElements.OverflowMenuButtonTooltip);
            Customizer.SetCustomizedString("ShowFewerButtonsMenuItemHeader", UIElements.ShowFewerButtonsMenuItemHeader);
            Customizer.SetCustomizedString("ShowMoreButtonsMenuItemHeader", UIElements.ShowMoreButtonsMenuItemHeader);
        }
    }
}
