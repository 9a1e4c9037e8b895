namespace Agilent.CyvaVik.UI.Shell {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class UIElements {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UIElements() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Agilent.CyvaVik.UI.Shell.UIElements", typeof(UIElements).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AboutTitle {
            get {
                return ResourceManager.GetString("AboutTitle", resourceCulture);
            }
        }
        
        internal static string AddOrRemoveButtonsMenuItemHeader {
            get {
                return ResourceManager.GetString("AddOrRemoveButtonsMenuItemHeader", resourceCulture);
            }
        }
        
        internal static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        internal static string BootstrapperConnectingToSharedServices {
            get {
                return ResourceManager.GetString("BootstrapperConnectingToSharedServices", resourceCulture);
            }
        }
        
        internal static string BootstrapperFinishingInitialization {
            get {
                return ResourceManager.GetString("BootstrapperFinishingInitialization", resourceCulture);
            }
        }
        
        internal static string BootstrapperInitializing {
            get {
                return ResourceManager.GetString("BootstrapperInitializing", resourceCulture);
            }
        }
        
        internal static string BootstrapperInitializingModule {
            get {
                return ResourceManager.GetString("BootstrapperInitializingModule", resourceCulture);
            }
        }
        
        internal static string CmdAbout {
            get {
                return ResourceManager.GetString("CmdAbout", resourceCulture);
            }
        }
        
        internal static string CmdContextHelp {
            get {
                return ResourceManager.GetString("CmdContextHelp", resourceCulture);
            }
        }
        
        internal static string CmdHelp {
            get {
                return ResourceManager.GetString("CmdHelp", resourceCulture);
            }
        }
        
        internal static string CmdHelpHint {
            get {
                return ResourceManager.GetString("CmdHelpHint", resourceCulture);
            }
        }
        
        internal static string CmdLock {
            get {
                return ResourceManager.GetString("CmdLock", resourceCulture);
            }
        }
        
        internal static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        
        internal static string DefaultTabName {
            get {
                return ResourceManager.GetString("DefaultTabName", resourceCulture);
            }
        }
        
        internal static string MainWindowTitle {
            get {
                return ResourceManager.GetString("MainWindowTitle", resourceCulture);
            }
        }
        
        internal static string MinimizeButtonExpandTooltip {
            get {
                return ResourceManager.GetString("MinimizeButtonExpandTooltip", resourceCulture);
            }
        }
        
        internal static string MinimizeButtonMinimizeTooltip {
            get {
                return ResourceManager.GetString("MinimizeButtonMinimizeTooltip", resourceCulture);
            }
        }
        
        internal static string NavigationAreaOptionsMenuItemHeader {
            get {
                return ResourceManager.GetString("NavigationAreaOptionsMenuItemHeader", resourceCulture);
            }
        }
        
        internal static string NavigationPaneMinimizedText {
            get {
                return ResourceManager.GetString("NavigationPaneMinimizedText", resourceCulture);
            }
        }
        
        internal static string NavigationPaneMinimizedTooltip {
            get {
                return ResourceManager.GetString("NavigationPaneMinimizedTooltip", resourceCulture);
            }
        }
        
        internal static string NavigationPaneOptionsControlCancelButton {
            get {
                return ResourceManager.GetString("NavigationPaneOptionsControlCancelButton", resourceCulture);
            }
        }
        
        internal static string NavigationPaneOptionsControlMoveDownButton {
            get {
                return ResourceManager.GetString("NavigationPaneOptionsControlMoveDownButton", resourceCulture);
            }
        }
        
        internal static string NavigationPaneOptionsControlMoveUpButton {
            get {
                return ResourceManager.GetString("NavigationPaneOptionsControlMoveUpButton", resourceCulture);
            }
        }
        
        internal static string NavigationPaneOptionsControlOkButton {
            get {
                return ResourceManager.GetString("NavigationPaneOptionsControlOkButton", resourceCulture);
            }
        }
        
        internal static string NavigationPaneOptionsControlOrderLabel {
            get {
                return ResourceManager.GetString("NavigationPaneOptionsControlOrderLabel", resourceCulture);
            }
        }
        
        internal static string NavigationPaneOptionsControlResetButton {
            get {
                return ResourceManager.GetString("NavigationPaneOptionsControlResetButton", resourceCulture);
            }
        }
        
        internal static string NavigationPaneOptionsDialogTitle {
            get {
                return ResourceManager.GetString("NavigationPaneOptionsDialogTitle", resourceCulture);
            }
        }
        
        internal static string OverflowMenuButtonTooltip {
            get {
                return ResourceManager.GetString("OverflowMenuButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ShowFewerButtonsMenuItemHeader {
            get {
                return ResourceManager.GetString("ShowFewerButtonsMenuItemHeader", resourceCulture);
            }
        }
        
        internal static string ShowMoreButtonsMenuItemHeader {
            get {
                return ResourceManager.GetString("ShowMoreButtonsMenuItemHeader", resourceCulture);
            }
        }
        
        internal static string WelcomeUserStatusBarText {
            get {
                return ResourceManager.GetString("WelcomeUserStatusBarText", resourceCulture);
            }
        }
    }
}
