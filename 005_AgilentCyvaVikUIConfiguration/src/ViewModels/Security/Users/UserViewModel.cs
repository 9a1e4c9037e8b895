/*
 * A user account as the user details dialog edits it: the fields of the account, copied from the
 * wrapped User, or the defaults of a new account (enabled, may change its password, must change it
 * at the first logon).
 */
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users
{
    public class UserViewModel : UserSimpleViewModel
    {
        public UserViewModel()
        {
            AccountEnabled = true;
            CanChangePassword = true;
            MustChangePasswordAtLogon = true;
        }

        public UserViewModel(User user)
            : base(user)
        {
            FullName = user.FullName;
            Email = user.Email;
            ContactInformation = user.ContactInformation;
            AccountEnabled = user.AccountEnabled;
            TemporaryLocked = user.TemporaryLocked;
            CanChangePassword = user.CanChangePassword;
            MustChangePasswordAtLogon = user.MustChangePassword;
        }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string ContactInformation { get; set; }

        public bool AccountEnabled { get; set; }

        public bool TemporaryLocked { get; private set; }

        public bool CanChangePassword { get; set; }

        public bool MustChangePasswordAtLogon { get; set; }
    }

    public class UserSelectionViewModel : UserViewModel
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetValue(ref _isSelected, value, "IsSelected"); }
        }

        public UserSelectionViewModel(User user)
            : base(user)
        {
        }
    }
}
