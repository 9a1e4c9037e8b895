/*
 * Locks the application after a configured idle time and asks the user to sign in again with a
 * modal login window. The constructor reads the lock time and the login requirement from the
 * pooled connection; when either is missing it sets nothing else up. Otherwise input events on
 * registered windows set a flag, a dispatcher timer passes that flag on to an IdleEventNotifier at
 * most once every five seconds, and the notifier's Idle and Wakeup events lock the application or
 * close an automatic lock's login window. The IsLocked setter stops the timer while locked and
 * restarts it on unlock, and publishes each change as a SessionStateChangedEvent.
 */
using System;
using Agilent.CyvaVik.Framework;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.ShellSecurity;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    /// <summary>
    ///     This service monitors user activity and locks application with given period
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class ActivityService: IDisposable, IActivityService
    {
        /// <summary>
        /// Milliseconds between timer ticks; input is reported to the notifier at most once per
        /// tick.
        /// </summary>
        private const int TimerTimeout = 5000;
        /// <summary>
        /// True when the current lock came from the idle notifier; only such a lock is ended by
        /// OnWakeUp.
        /// </summary>
        private bool _isAutomaticLock;
        private bool _isLocked;
        private readonly IdleEventNotifier _idleEventNotifier;
        private readonly System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// Set by the input handlers on any key, mouse button, wheel or move, and cleared by the
        /// timer after it reports activity, so many events in one interval become one NotifyActive
        /// call.
        /// </summary>
        private bool _isUserActive;
        /// <summary>
        /// The login window of the current lock, kept so OnWakeUp can close it; null whenever no
        /// lock dialog is open.
        /// </summary>
        private Agilent.CyvaVik.UI.ShellSecurity.SessionLoginDialogWindow _loginWindow;

        private bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                // Only real changes go on, so the timer is not restarted twice and the event is
                // published once per change.
                if (_isLocked == value) return;
                _isLocked = value;
                if (_isLocked)
                {
                    // Stopping the timer while locked means no activity is reported while the
                    // login dialog is open.
                    Stop();
                    Logger.Verbose("Application locked");
                }
                else
                {
                    // _isLocked is already false here, so Start's own IsLocked guard lets it go
                    // on.
                    Start();
                    Logger.Verbose("Application unlocked");
                }
                ServiceFactory.Events.GetEvent<SessionStateChangedEvent>().Publish(_isLocked);
            }
        }

        /// <summary>
        /// Set only in the constructor; when false the notifier and timer stay null, and Stop,
        /// Start and Register return early.
        /// </summary>
        private readonly bool _isEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityService" /> class.
        /// </summary>
        public ActivityService()
        {
            Logger.Verbose("ActivityService created");

            Connection connection = ConnectionPool.GetConnection();
            int lockUITimeMinutes = connection.Security.LockUITimeMinutes;
            // Example: a lock time of 10 minutes with login required enables the service; a lock
            // time of 0, or no login requirement, disables it.
            _isEnabled = (lockUITimeMinutes > 0) && connection.Security.IsLoginRequired;
            if (_isEnabled == false)
            {
                return;
            }
            // The notifier name joins the Windows account name and the connection's user name,
            // e.g. winuser and labuser give "winuser_labuser".
            string idleEventName = String.Format("{0}_{1}", System.Environment.UserName, connection.CurrentUser.UserName);
            _idleEventNotifier = new IdleEventNotifier(idleEventName, TimeSpan.FromMinutes(lockUITimeMinutes));
            _idleEventNotifier.Idle += OnIdle;
            _idleEventNotifier.Wakeup += OnWakeUp;

            // The main window must exist before this service is created, since its input is
            // registered and its dispatcher drives the timer.
            var window = System.Windows.Application.Current.MainWindow;
            Register(window);

            // ApplicationIdle priority runs the tick only after higher-priority dispatcher work is
            // done.
            _timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.ApplicationIdle, window.Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(TimerTimeout)
            };
            _timer.Tick += OnTimerUpdate;
        }

        /// <summary>
        /// BeginInvoke queues the lock on the main window's dispatcher, so the login window is
        /// created on the UI thread whichever thread raised Idle.
        /// </summary>
        private void OnIdle()
        {
            Action action = () =>
            {
                Lock(true);
            };
            _timer.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// A manual lock is never ended here; for an automatic lock, closing the login window makes
        /// ShowDialog in Lock return, which then clears IsLocked.
        /// </summary>
        private void OnWakeUp()
        {
            Action action = () =>
            {
                try
                {
                    if (IsLocked && _isAutomaticLock)
                    {
                        if (_loginWindow != null)
                        {
                            _loginWindow.Close();
                            _loginWindow = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.Handle(Errors.ErrorOccured, ex);
                }
            };
            _timer.Dispatcher.BeginInvoke(action);
        }

        private void OnTimerUpdate(object sender, EventArgs e)
        {
            // Nothing happened since the last tick, so the notifier is not told anything and can
            // count towards idle.
            if (_isUserActive == false) return;
            _idleEventNotifier.NotifyActive();
            _isUserActive = false;
        }

        private void Stop()
        {
            if (_isEnabled == false) return;
            _timer.Stop();
        }

        private void Lock(bool isAutomatic)
        {
            // Stops a second lock, such as a manual lock while the idle lock is showing, from
            // opening another login window.
            if ( IsLocked )
                return;

            _isAutomaticLock = isAutomatic;

            // Set before the dialog so the timer stops and listeners learn of the lock first.
            IsLocked = true;
            try
            {
                var connection = ConnectionPool.GetConnection();
                var message = _isAutomaticLock ? string.Format(Messages.UILockedAutomatically, connection.CurrentUser.DomainAndName)
                    : string.Format(Messages.UILockedManually, connection.CurrentUser.DomainAndName);
                // The lock is logged at Info level with the user's domain and name, worded by
                // whether it was automatic.
                connection.Root.LogMessage(EventLevel.Info, message, "");

                _loginWindow = new Agilent.CyvaVik.UI.ShellSecurity.SessionLoginDialogWindow(System.Windows.Application.Current.MainWindow);
                // ShowDialog blocks until the window closes, either after sign-in or when OnWakeUp
                // closes it; only then does the application unlock.
                _loginWindow.ShowDialog();
                IsLocked = false;
            }
            catch (ConnectionFailureException connectionFailureException)
            {
                // When the connection fails the error is reported and the application unlocks
                // rather than staying locked.
                ErrorHandler.Handle(Errors.CouldNotConnect, connectionFailureException);
                IsLocked = false;
            }
            finally
            {
                // Runs on every way out, so OnWakeUp never closes a window that no longer belongs
                // to a lock.
                _loginWindow = null;
            }
        }

        /// <summary>
        /// Starts this service
        /// </summary>
        public void Start()
        {
            if (IsLocked)
                return;
            // Returns when the service is disabled or the timer already runs, so repeated calls do
            // not report activity again.
            if (_isEnabled == false || _timer.IsEnabled) return;
            Logger.Verbose("ActivityService started");
            // Reports activity once on start so the idle time counts from now.
            _idleEventNotifier.NotifyActive();
            _timer.Start();
        }

        /// <summary>
        /// Locks applications
        /// </summary>
        public void Lock()
        {
            Logger.Verbose("ActivityService Lock");
            // A manual lock is not ended by OnWakeUp; it ends only when the login window closes.
            Lock(false);
        }

        /// <summary>
        /// Register window.
        /// All activity events from that window are reported
        /// </summary>
        /// <param name="window">The window.</param>
        public void Register(System.Windows.Window window)
        {
            // With the service disabled no handlers are attached, so the window holds no reference
            // to this service.
            if (_isEnabled == false) return;
            // Each handler only sets the flag; the timer does the reporting.
            window.KeyDown += (sender, e) => { _isUserActive = true;};
            window.MouseDown += (sender, e) => { _isUserActive = true; };
            window.MouseWheel += (sender, e) => { _isUserActive = true; };
            window.MouseMove += (sender, e) => { _isUserActive = true; };
        }

        
        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Stop returns early when the service is disabled, and the notifier is null then,
            // hence the check.
            Stop();
            if (_idleEventNotifier != null)
            {
                _idleEventNotifier.Dispose();
            }
        }  
    }
}
