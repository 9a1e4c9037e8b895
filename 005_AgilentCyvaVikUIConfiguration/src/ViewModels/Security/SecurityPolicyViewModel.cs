/*
 * Displays the current security policy in a region. It loads the policy values and visibility
 * flags from the server on construction. It reloads them whenever SecurityPolicyUpdatedEvent is
 * published, which the edit dialog does after saving. Dispose removes that subscription, so a
 * disposed view stops reloading.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    using Agilent.CyvaVik.SharedServices.Administration;
    using Agilent.CyvaVik.UI.Configuration.Events;
    using Agilent.CyvaVik.UI.Infrastructure;
    using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

    public class SecurityPolicyViewModel : RegionViewModel, IHelpContent
    {
        #region Fields

        /// <summary>
        /// Help topic id handed out through HelpTopicId.
        /// </summary>
        private const int HelpTopicSetSecurityPolice = 19;
        private int _lockUITimeMinutes;
        private int _maximumFailedLoginAttempts;
        private int _minimumPasswordLength;
        private int _userAutoLockTimeMinutes;
        private bool _isSingleSignOnEnabled;
        private int _passwordExpirationPeriodDays;
        #endregion

        public int LockUITimeMinutes
        {
            get { return this._lockUITimeMinutes; }
            set
            {
                this.SetValue(ref this._lockUITimeMinutes, value, () => this.LockUITimeMinutes);
            }
        }

        public int MaximumFailedLoginAttempts
        {
            get { return this._maximumFailedLoginAttempts; }
            set
            {
                this.SetValue(ref this._maximumFailedLoginAttempts, value, () => this.MaximumFailedLoginAttempts);
            }
        }

        public int MinimumPasswordLength
        {
            get { return this._minimumPasswordLength; }
            set
            {
                this.SetValue(ref this._minimumPasswordLength, value, () => this.MinimumPasswordLength);
            }
        }

        public int UserAutoLockTimeMinutes
        {
            get { return this._userAutoLockTimeMinutes; }
            set
            {
                this.SetValue(ref this._userAutoLockTimeMinutes, value, () => this.UserAutoLockTimeMinutes);
            }
        }

        public bool IsSingleSignOnEnabled
        {
            get { return this._isSingleSignOnEnabled; }
            set
            {
                this.SetValue(ref this._isSingleSignOnEnabled, value, () => this.IsSingleSignOnEnabled);
            }
        }

        public int PasswordExpirationPeriodDays
        {
            get { return this._passwordExpirationPeriodDays; }
            set
            {
                this.SetValue(ref this._passwordExpirationPeriodDays, value, () => this.PasswordExpirationPeriodDays);
            }
        }

        public bool SingleSignOnVisibility { get; private set; }
        public bool AccountSettingsVisibility { get; private set; }

        /// <summary>
        /// The first load runs before subscribing, so the view has data even if no update event is
        /// ever published.
        /// </summary>
        public SecurityPolicyViewModel()
        {
            this.InitializeSecurityPolicy();
            this.InitializeRegionData();

            ServiceFactory.Events.GetEvent<SecurityPolicyUpdatedEvent>().Subscribe(this.OnSecurityPolicyUpdated);
        }

        /// <summary>
        /// The event argument is ignored, and the whole policy is re-read from the server.
        /// </summary>
        private void OnSecurityPolicyUpdated(object arg)
        {
            this.InitializeSecurityPolicy();
        }

        /// <summary>
        /// Each value setter goes through SetValue, so a reload after an update event refreshes the
        /// bound display without recreating the view.
        /// </summary>
        private void InitializeSecurityPolicy()
        {
            var connExtension = ServiceFactory.Get<IConnectionExtension>();
            this.SingleSignOnVisibility = connExtension.IsSingleSignOnSupported;
            this.AccountSettingsVisibility = ConnectionPool.GetConnection().Security.IsUserManagementEnabled;
            var mgr = new UserSecuritySettingsManager(ConnectionPool.GetConnection());
            var securityPolicy = mgr.GetUserSecurityPolicy();

            this.LockUITimeMinutes = securityPolicy.LockUITimeMinutes;
            this.MaximumFailedLoginAttempts = securityPolicy.MaximumFailedLoginAttempts;
            this.MinimumPasswordLength = securityPolicy.MinimumPasswordLength;
            this.UserAutoLockTimeMinutes = securityPolicy.UserAutoLockTimeMinutes;

            this.IsSingleSignOnEnabled = securityPolicy.IsSingleSignOnEnabled;
            this.PasswordExpirationPeriodDays = securityPolicy.PasswordExpirationPeriodDays;
        }

        private void InitializeRegionData()
        {
            this.Title = UIElements.TitleSecurityPolicy;
        }

        /// <summary>
        /// Unsubscribes the same handler method that the constructor registered.
        /// </summary>
        public override void Dispose()
        {
            ServiceFactory.Events.GetEvent<SecurityPolicyUpdatedEvent>().Unsubscribe(this.OnSecurityPolicyUpdated);
        }

        /// <summary>
        /// Constant for this view, whatever the policy values are.
        /// </summary>
        public int HelpTopicId
        {
            get { return HelpTopicSetSecurityPolice; }
        }
    }
}
