/*
 * Dialog for editing the security policy. The constructor loads the stored policy into bindable
 * properties and decides which settings groups are visible. SaveCommand validates, writes all six
 * values back through UserSecuritySettingsManager, tells the user a restart is needed, publishes
 * SecurityPolicyUpdatedEvent and closes the dialog. For validation the view model supplies
 * PropertiesToValidate and per-property messages through the IDataErrorInfo indexer. The result of
 * DataValidator.Validate is kept in Error and shown instead of saving.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    using System.Collections.Generic;
    using System.ComponentModel;

    using Agilent.CyvaVik.SharedServices.Administration;
    using Agilent.CyvaVik.UI.Configuration.Events;
    using Agilent.CyvaVik.UI.Infrastructure;
    using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

    using Microsoft.Practices.Composite.Presentation.Events;

    public class SecurityPolicyDialogViewModel : DialogContentViewModel, IValidationSource, IDataErrorInfo
    {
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

        /// <summary>
        /// Both visibility flags are set only during initialization, from the connection's
        /// capabilities.
        /// </summary>
        public bool SingleSignOnVisibility { get; private set; }
        public bool AccountSettingsVisibility { get; private set; }

        public RelayCommand SaveCommand { get; set; }

        public SecurityPolicyDialogViewModel()
        {
            // The command is created before loading, so it exists even if loading the policy
            // throws.
            this.SaveCommand = new RelayCommand(this.SaveSecurityPolicy);

            // The values go through the normal setters, so bindings see them as ordinary changes.
            this.InitializeSecurityPolicy();

            this.Title = UIElements.TitleEditSecurityPolicy;
        }

        private void SaveSecurityPolicy()
        {
            // A non-empty result stops the save, so nothing is written to the server.
            this.Error = DataValidator.Validate(this);
            if (!string.IsNullOrEmpty(this.Error))
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(this.Error);
                return;
            }

            // Every field is sent, including ones hidden in the dialog. Hidden fields still hold
            // the values loaded at construction, so they are written back unchanged.
            var securityPolicy = new SecurityPolicy
                                     {
                                         LockUITimeMinutes = this.LockUITimeMinutes,
                                         MaximumFailedLoginAttempts = this.MaximumFailedLoginAttempts,
                                         MinimumPasswordLength = this.MinimumPasswordLength,
                                         UserAutoLockTimeMinutes = this.UserAutoLockTimeMinutes,
                                         IsSingleSignOnEnabled = this.IsSingleSignOnEnabled,
                                         PasswordExpirationPeriodDays = this.PasswordExpirationPeriodDays
                                     };
            var connection = ConnectionPool.GetConnection();
            var mgr = new UserSecuritySettingsManager(connection);
            mgr.SetUserSecurityPolicy(securityPolicy);

            ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.NeedRestartApplication);

            // The payload is null. Listeners such as SecurityPolicyViewModel reload the policy
            // themselves.
            ServiceFactory.Events.GetEvent<SecurityPolicyUpdatedEvent>().Publish(null);
            // The dialog closes with a true result only after a successful save.
            this.Close(true);
        }

        private void InitializeSecurityPolicy()
        {
            var connExtension = ServiceFactory.Get<IConnectionExtension>();
            var connection = ConnectionPool.GetConnection();
            // Single sign-on controls are shown only if the connection extension supports it.
            // Account settings are shown only if user management is enabled on the connection.
            this.SingleSignOnVisibility = connExtension.IsSingleSignOnSupported;
            this.AccountSettingsVisibility = ConnectionPool.GetConnection().Security.IsUserManagementEnabled;
            var mgr = new UserSecuritySettingsManager(connection);
            var securityPolicy = mgr.GetUserSecurityPolicy();

            this.LockUITimeMinutes = securityPolicy.LockUITimeMinutes;
            this.MaximumFailedLoginAttempts = securityPolicy.MaximumFailedLoginAttempts;
            this.MinimumPasswordLength = securityPolicy.MinimumPasswordLength;
            this.UserAutoLockTimeMinutes = securityPolicy.UserAutoLockTimeMinutes;
            this.IsSingleSignOnEnabled = securityPolicy.IsSingleSignOnEnabled;
            this.PasswordExpirationPeriodDays = securityPolicy.PasswordExpirationPeriodDays;
        }

        /// <summary>
        /// When account settings are hidden, only the UI lock time is checked, so out-of-range
        /// hidden values cannot block a save.
        /// </summary>
        public IEnumerable<string> PropertiesToValidate
        {
            get
            {
                if (this.AccountSettingsVisibility)
                {
                    return new[] {
                                     "LockUITimeMinutes",
                                     "MinimumPasswordLength",
                                     "MaximumFailedLoginAttempts",
                                     "UserAutoLockTimeMinutes",
                                     "PasswordExpirationPeriodDays"
                                 };
                }

                return new[] { "LockUITimeMinutes" };
            }
        }

        /// <summary>
        /// Returns null for a valid value or an unlisted property name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MinimumPasswordLength":
                        // Accepts 0 through 22 inclusive. For example, 0 and 22 pass and 23 fails.
                        if (this.MinimumPasswordLength < 0 || this.MinimumPasswordLength > 22)
                        {
                            return ValidationMessages.WrongMinimumPasswordLengthValue;
                        }

                        break;
                    case "MaximumFailedLoginAttempts":
                        // At least one attempt must be allowed, so 0 is rejected.
                        if (this.MaximumFailedLoginAttempts < 1)
                        {
                            return ValidationMessages.WrongMaximumFailedLoginAttemptsValue;
                        }

                        break;
                    case "UserAutoLockTimeMinutes":
                        // At least one minute is required, so 0 is rejected.
                        if (this.UserAutoLockTimeMinutes < 1)
                        {
                            return ValidationMessages.WrongAutoLockTimeValue;
                        }

                        break;
                    case "LockUITimeMinutes":
                        // Zero passes. Only negative values are rejected.
                        if (this.LockUITimeMinutes < 0)
                        {
                            return ValidationMessages.WrongLockUITimeMinutesValue;
                        }

                        break;
                    case "PasswordExpirationPeriodDays":
                        // Zero passes despite the message's wording. Only negative values are
                        // rejected.
                        if (this.PasswordExpirationPeriodDays < 0)
                        {
                            return ValidationMessages.PasswordExpirationPeriodDaysMustBePositiveNumber;
                        }

                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// Holds the last combined validation message set by SaveSecurityPolicy, and also serves
        /// IDataErrorInfo.Error.
        /// </summary>
        public string Error
        {
            get { return this._error; }
            set
            {
                this.SetValue(ref this._error, value, () => this.Error);
            }
        }

        #region Fields

        private int _lockUITimeMinutes;
        private int _maximumFailedLoginAttempts;
        private int _minimumPasswordLength;
        private int _userAutoLockTimeMinutes;
        private bool _isSingleSignOnEnabled;
        private int _passwordExpirationPeriodDays;

        private string _error;

        #endregion
    }
}
