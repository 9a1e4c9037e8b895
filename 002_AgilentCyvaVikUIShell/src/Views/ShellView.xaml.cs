/*
 * Code-behind for the main ribbon window: it exposes the ribbon, navigation bar, additional bar,
 * status bar grid and main content host as properties, and wires keys, buttons and events. The
 * constructor hooks events and builds commands; Initialize must then run before the window loads,
 * because it adds key bindings, creates the context help button that the Loaded handler places in
 * the ribbon, and restores module order, active module and window geometry from user
 * configuration. Switching modules asks the old module, notifies the new one and records its name.
 * Closing asks the active module, then saves geometry and the whole user configuration.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using Infragistics.Windows;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.OutlookBar;
using Infragistics.Windows.OutlookBar.Events;
using Infragistics.Windows.OutlookBar.Resources;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using Agilent.CyvaVik.UI.Common;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.Infrastructure.Models;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.Tools;
using Agilent.CyvaVik.UI.Shell.Services;
using Agilent.CyvaVik.UI.Shell.Wrappers;
using Agilent.CyvaVik.UI.Themes;
using Agilent.CyvaVik.SharedServices;
using Ribbon = Infragistics.Windows.Ribbon;
using Agilent.CyvaVik.UI.Environment;

namespace Agilent.CyvaVik.UI.Shell.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : XamRibbonWindow
    {

        #region Private Constants

        /// <summary>
        /// User configuration key under which the name of the selected navigation group is stored
        /// on each switch and read back in Initialize.
        /// </summary>
        private const string ShellActiveModuleNameKey = "ShellActiveModuleName";

        #endregion

        #region Private Fields

        /// <summary>
        /// Both commands are built once in the constructor and shared by key bindings and the
        /// ribbon lock button, so a key and a button run the same handler.
        /// </summary>
        private readonly ICommand _refreshCommand;
        private readonly ICommand _lockCommand;

        #endregion

        /// <summary>
        /// Gets the application main window's content.
        /// </summary>
        /// <value>The content of the main window.</value>
        public IViewPart MainContent
        {
            // Returns null when the host holds content that is not an IViewPart.
            get { return _mainRegionHost.Content as IViewPart; }
            // Setting both Content and DataContext to the same value lets the DataContextChanged
            // handler bind the header to the new content's Title.
            set { _mainRegionHost.Content = _mainRegionHost.DataContext = value; }
        }

        /// <summary>
        /// Get navigation region on Shell
        /// </summary>
        public XamOutlookBar NavigationBar
        {
            get { return this._navigationRegionHost; }
        }

        /// <summary>
        /// Get additional region on Shell
        /// </summary>
        public XamOutlookBar AdditionalBar
        {
            get { return this._additionalRegionHost; }
        }

        /// <summary>
        /// Get status bar grid on Shell
        /// </summary>
        internal Grid StatusBarGrid
        {
            get { return this._statusBarGrid; }
        }

        /// <summary>
        /// Get ribbon menu on Shell
        /// </summary>
        public XamRibbon Ribbon
        {
            get { return this._ribbonMenu; }
        }

        /// <summary>
        /// Gets the context help tool (that is on top of the ribbon).
        /// </summary>
        /// <value>
        /// The context help tool.
        /// </value>
        public ButtonTool ContextHelpButtonTool { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellView"/> class.
        /// </summary>
        public ShellView()
        {
            InitializeComponent();

            // The header is bound to Title whenever a non-null DataContext arrives; a null one
            // sets no new binding.
            this._mainRegionHost.DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                if (e.NewValue != null)
                {
                    // Bind header to the title
                    this._mainRegionHost.SetBinding(HeaderedContentControl.HeaderProperty, "Title");
                }
            };

            // Routes selection changes of the navigation bar through OnSelectedGroupChanging,
            // which may cancel them.
            _navigationRegionHost.SelectedGroupChanging += OnSelectedGroupChanging;

            _refreshCommand = new RelayCommand<object>(OnRefreshCommand);
            _lockCommand = new RelayCommand<object>(OnLockCommand);

            // ShowShellButtons runs on Loaded because it searches the ribbon's visual tree for its
            // tab control, and it reads ContextHelpButtonTool, so Initialize must have run by
            // then.
            Loaded += delegate
            {
                ShowShellButtons();
            };

            // Closed only follows a Closing that was not cancelled, so shutdown starts after the
            // active module agreed and settings were saved.
            Closed += delegate
            {
                Logger.Verbose("ShellView closed");

                ApplicationManager.ShutdownApplication();
            };

            Closing += OnClosing;

            // These subscriptions tie the lock overlay's visibility and the status bar welcome
            // text to session and authentication events.
            SubscribeEvents();

            Logger.Info("Application started");

            Title = UIElements.MainWindowTitle;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // With no selected group no module is asked, and closing goes straight to saving
            // settings.
            if (_navigationRegionHost.SelectedGroup != null)
            {
                // The active group's control name is what modules receive when deciding whether to
                // veto closing.
                var request =
                    new CancellableEventContainer<string>
                    {
                        EventObject = _navigationRegionHost.SelectedGroup.Name
                    };

                ServiceFactory.Events.GetEvent<ApplicationClosingEvent>().Publish(request);

                if (request.IsEventCanceled)
                {
                    // Cancelling keeps the window open, shows the module's reason and returns
                    // before settings are saved, so geometry is written only on a close that goes
                    // through.
                    e.Cancel = true;
                    ServiceFactory.StandardDialogs.ShowWarningDialog(request.Reason);
                    return;
                }
            }

            // save user settings when all closing processes have passed
            var shellViewSettings = new ShellViewSettings
            {
                Width = Width,
                Height = Height,
                Left = Left,
                Top = Top,
                WindowState = WindowState
            };

            // Stored only in memory here; the following Save writes it together with the active
            // module name recorded by OnSelectedGroupChanging.
            UsersConfiguration.Current.Set(ShellViewSettings.Key, shellViewSettings);
            try
            {
                UsersConfiguration.Current.Save();
            }
            catch (WriteConfigurationException ex)
            {
                // A failed save is reported but does not cancel closing, so the window still
                // closes and the application shuts down.
                ErrorHandler.Handle("Can't save settings", ex);
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Key bindings and the context help tool are created first; the tool must exist before
            // ShowShellButtons runs on Loaded.
            KeyBindings();
            CreateContextHelpButtonTool();

            if (_navigationRegionHost.Groups.Count > 0)
            {
                // Groups are re-added in TabIndex order, e.g. groups with TabIndex 2, 0, 1 end up
                // as 0, 1, 2; ToArray takes a snapshot, so the Clear below does not disturb the
                // sequence the lazy OrderBy still has to read.
                var outlookGroups =
                    _navigationRegionHost.Groups.ToArray()
                    .OrderBy(item => item.TabIndex);

                _navigationRegionHost.Groups.Clear();

                foreach (var outlookGroup in outlookGroups)
                {
                    _navigationRegionHost.Groups.Add(outlookGroup);
                }

                // Starts from no selection before the saved module is chosen.
                _navigationRegionHost.SelectedGroup = null;
            }

            // Falls back to the Instruments tab name when nothing was stored.
            var activeModuleName = UsersConfiguration.Current.GetWithDefault(ShellActiveModuleNameKey, TabNames.Instruments);

            // If the stored name matches no group, FirstOrDefault yields null and no module is
            // selected.
            var activeModule = _navigationRegionHost.Groups.FirstOrDefault(item => item.Name == activeModuleName);
            _navigationRegionHost.SelectedGroup = activeModule;

            // Geometry is applied only when settings were saved by an earlier close; otherwise the
            // window keeps its XAML defaults.
            var shellViewSettings = UsersConfiguration.Current.GetWithDefault<ShellViewSettings>(ShellViewSettings.Key, null);
            if (shellViewSettings != null)
            {
                Width = shellViewSettings.Width;
                Height = shellViewSettings.Height;
                Left = shellViewSettings.Left;
                Top = shellViewSettings.Top;
                WindowState = shellViewSettings.WindowState;
            }
        }

        /// <summary>
        /// Refreshes the current context.
        /// </summary>
        public void RefreshCurrentContext()
        {
            // Modules subscribed to RefreshRequestedEvent do the refreshing; the shell passes
            // itself as the payload.
            ServiceFactory.Events.GetEvent<RefreshRequestedEvent>().PublishAndForget(this);
        }

        /// <summary>
        /// Called when refresh command called.
        /// For example from key binding.
        /// </summary>
        /// <param name="arg">The argument.</param>
        private void OnRefreshCommand(object arg)
        {
            RefreshCurrentContext();
        }

        /// <summary>
        /// Called when lock command called.
        /// </summary>
        /// <param name="arg">The argument.</param>
        private static void OnLockCommand(object arg)
        {
            // Locking is delegated to the activity service; the shell itself only shows or hides
            // the overlay in SessionStateChangedEvent.
            var activity = ServiceFactory.Get<IActivityService>();
            activity.Lock();
        }

        /// <summary>
        /// Subscribes the events.
        /// </summary>
        private void SubscribeEvents()
        {
            var eventAggregator = ServiceFactory.Events;
            eventAggregator.GetEvent<SessionStateChangedEvent>().Subscribe(SessionStateChangedEvent);
            eventAggregator.GetEvent<AuthenticatedEvent>().Subscribe(OnAuthenticatedEvent);
        }

        private static void OnAuthenticatedEvent(string username)
        {
            // Null or empty names leave the status bar unchanged; so does a status bar service of
            // another type, since the registration method belongs to StatusBarService.
            if (!string.IsNullOrEmpty(username))
            {
                var statusBarService = ServiceFactory.Get<IStatusBarService>() as StatusBarService;
                if (statusBarService != null)
                {
                    statusBarService.RegisterSecurityStatusBar(string.Format(UIElements.WelcomeUserStatusBarText, username));
                }
            }
        }

        private void SessionStateChangedEvent(bool isLocked)
        {
            // The overlay spans both grid rows and all three columns and is declared last, so when
            // visible it lies over navigation, content and status bar; Hidden keeps its layout
            // space but draws nothing.
            LockApplicationLayer.Visibility = isLocked ? Visibility.Visible : Visibility.Hidden;

            ExtensionMethods.Refresh(this);
        }

        /// <summary>
        /// Add Key Bindings for Shell Level MENU functions
        /// </summary>
        private void KeyBindings()
        {
            // F5 and F1 work anywhere in the window because the bindings are added to the window
            // itself.
            var refreshKey = new KeyBinding(_refreshCommand, new KeyGesture(Key.F5));
            InputBindings.Add(refreshKey);

            var helpKey = new KeyBinding(ApplicationHelp.Current.HelpCommand, new KeyGesture(Key.F1));
            InputBindings.Add(helpKey);

            // add hot keys in case of enabled security
            var cnn = ConnectionPool.GetConnection();
            // The lock shortcuts Ctrl+Alt+Insert and Ctrl+Minus exist only when the connection's
            // security requires login, matching the lock button in ShowShellButtons.
            var loginRequired = cnn.Security.IsLoginRequired;
            if (loginRequired)
            {
                var lockKey = new KeyBinding(_lockCommand, new KeyGesture(Key.Insert, ModifierKeys.Control | ModifierKeys.Alt));
                InputBindings.Add(lockKey);
                lockKey = new KeyBinding(_lockCommand, new KeyGesture(Key.OemMinus, ModifierKeys.Control));
                InputBindings.Add(lockKey);
            }
        }

        private void CreateContextHelpButtonTool()
        {
            var helpCursorGrayImagePath = ResourceHelper.BuildImageUri(GetType().Assembly, @"helpGray.png");
            ContextHelpButtonTool = CreateSimpleButton(
                 UIElements.CmdContextHelp,
                 ApplicationHelp.Current.ContextHelpCommand,
                 helpCursorGrayImagePath,
                 UIElements.CmdContextHelp);
        }

        /// <summary>
        /// Create Context help, about and help button shown
        /// </summary>
        private void ShowShellButtons()
        {
            // Nothing is added if the ribbon has no tab control in its tree yet or no theme
            // dictionary is current.
            var resourceDictionary = ThemeManager.CurrentThemeResourceDictionary;
            var xamTabControl = Utilities.GetDescendantFromType(_ribbonMenu, typeof(XamTabControl), true) as XamTabControl;
            if (xamTabControl != null && resourceDictionary != null)
            {
                // The buttons go into a horizontal panel placed after the ribbon tabs through
                // PostTabItemContent.
                var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };

                var cnn = ConnectionPool.GetConnection();

                //Lock button only if login required
                if (cnn.Security.IsLoginRequired)
                {
                    var lockImagePath = ResourceHelper.BuildImageUri(GetType().Assembly, @"Lock.png");
                    // The lock button has no caption, only its image and tooltip.
                    var lockButton = CreateSimpleButton(null, _lockCommand, lockImagePath, UIElements.CmdLock);
                    stackPanel.Children.Add(lockButton);
                }

                var helpImagePath = ResourceHelper.BuildImageUri(GetType().Assembly, @"helpGray.png");
                // Help, context help and About share one drop-down menu, all with the gray help
                // image.
                var helpMenu = new MenuTool() { ShouldDisplayGalleryPreview = false };
                helpMenu.LargeImage = ResourceHelper.LoadResourceImage(helpImagePath);

                var applicationHelp = ApplicationHelp.Current;

                var helpButton = CreateSimpleButton(UIElements.CmdHelp, applicationHelp.HelpCommand, helpImagePath, UIElements.CmdHelpHint);
                var aboutButton = CreateSimpleButton(UIElements.CmdAbout, applicationHelp.AboutCommand, helpImagePath, UIElements.CmdAbout);

                helpMenu.Items.Add(helpButton);
                helpMenu.Items.Add(ContextHelpButtonTool);
                helpMenu.Items.Add(aboutButton);

                stackPanel.Children.Add(helpMenu);
                xamTabControl.PostTabItemContent = stackPanel;
                xamTabControl.Refresh();
            }
        }

        /// <summary>
        /// Method for Processing the current and new selected outlook bar group
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="e">Event Args that contains current and new selected outlook bar group.</param>
        private static void OnSelectedGroupChanging(object sender, SelectedGroupChangingEventArgs e)
        {
            if (e != null)
            {
                ModuleContext context;
                var eventAggregator = ServiceFactory.Events;
                // Current Outlook Group different from null => lost focus
                // need to ask to save or close
                if (e.CurrentSelectedOutlookBarGroup != null)
                {
                    try
                    {
                        // The outgoing module's context is looked up by group name and offered a
                        // cancellable switching event, which any handler may veto.
                        context = ServiceFactory.Get<ModuleContext>(e.CurrentSelectedOutlookBarGroup.Name);
                        var canceleableEventContainer = new CancellableEventContainer<ModuleContext> { EventObject = context };

                        eventAggregator.GetEvent<ModuleContextSwitchingEvent>().Publish(canceleableEventContainer);

                        if (canceleableEventContainer.IsEventCanceled)
                        {
                            // Cancelling keeps the old group selected and returns, so the new
                            // module is not notified and its name is not stored.
                            e.Cancel = true;
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are only logged, so a lookup error on the old module does not
                        // block the switch.
                        Logger.Error(ex);
                    }
                }

                // New Outlook Group is different from null => get control
                if (e.NewSelectedOutlookBarGroup != null)
                {
                    try
                    {
                        var groupName = e.NewSelectedOutlookBarGroup.Name;
                        context = ServiceFactory.Get<ModuleContext>(groupName);
                        // Notifies the new module's context, then sets the text shown when the
                        // navigation pane is minimized to the group's header, and records the
                        // group name for the next start.
                        eventAggregator.GetEvent<ModuleContextSwitchedEvent>().Publish(context);

                        Customizer.SetCustomizedString("NavigationPaneMinimizedText", e.NewSelectedOutlookBarGroup.Header.ToString());
                        UsersConfiguration.Current.Set(ShellActiveModuleNameKey, groupName);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and the steps after the failing one are skipped, e.g.
                        // a failed lookup leaves the stored module name unchanged.
                        Logger.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a ribbon button with an image.
        /// </summary>
        /// <param name="buttonHeader">The button header.</param>
        /// <param name="command">The command.</param>
        /// <param name="imagePath">The image path.</param>
        /// <param name="toolTip">The tool tip.</param>
        /// <returns>Button</returns>
        public static ButtonTool CreateSimpleButton(string buttonHeader, ICommand command, Uri imagePath, string toolTip)
        {
            var result = new ButtonTool
            {
                Caption = buttonHeader,
                Command = command,
                LargeImage = ResourceHelper.LoadResourceImage(imagePath),
                ToolTip = toolTip,
            };

            // These sizing limits keep the button showing image and text whether the ribbon group
            // shrinks or grows.
            RibbonGroup.SetMinimumSize(result, RibbonToolSizingMode.ImageAndTextNormal);
            RibbonGroup.SetMaximumSize(result, RibbonToolSizingMode.ImageAndTextLarge);

            return result;
        }
    }
}
