/*
 * Copies the user security policy field by field between this settable client form and the
 * service's UserSecurityPolicy. FromData is used after reading the policy from the server, and
 * ToData before writing it back. No values are checked here; they go to the server as set.
 */
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// The security policy of a server's users: passwords, sign-in failures and locks.
    /// </summary>
    public class SecurityPolicy
    {
        public int MinimumPasswordLength { get; set; }

        public int PasswordExpirationPeriodDays { get; set; }

        public int MaximumFailedLoginAttempts { get; set; }

        public int UserAutoLockTimeMinutes { get; set; }

        public int LockUITimeMinutes { get; set; }

        public bool IsSingleSignOnEnabled { get; set; }

        /// <summary>
        /// A null policy throws NullReferenceException at the first field read.
        /// </summary>
        internal static SecurityPolicy FromData(UserSecurityPolicy policy)
        {
            return new SecurityPolicy
            {
                MinimumPasswordLength = policy.MinimumPasswordLength,
                PasswordExpirationPeriodDays = policy.PasswordExpirationPeriodDays,
                MaximumFailedLoginAttempts = policy.MaximumFailedLoginAttempts,
                UserAutoLockTimeMinutes = policy.UserAutoLockTimeMinutes,
                LockUITimeMinutes = policy.LockUITimeMinutes,
                IsSingleSignOnEnabled = policy.IsSingleSignOnEnabled
            };
        }

        /// <summary>
        /// Creates a new object on each call, and all fields are ints and bools. Changing this
        /// instance later therefore leaves a UserSecurityPolicy that was already returned
        /// unchanged.
        /// </summary>
        internal UserSecurityPolicy ToData()
        {
            return new UserSecurityPolicy
            {
                MinimumPasswordLength = MinimumPasswordLength,
                PasswordExpirationPeriodDays = PasswordExpirationPeriodDays,
                MaximumFailedLoginAttempts = MaximumFailedLoginAttempts,
                UserAutoLockTimeMinutes = UserAutoLockTimeMinutes,
                LockUITimeMinutes = LockUITimeMinutes,
                IsSingleSignOnEnabled = IsSingleSignOnEnabled
            };
        }
    }
}
