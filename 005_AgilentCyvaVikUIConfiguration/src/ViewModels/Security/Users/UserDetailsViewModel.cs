/*
 * Backs a dialog that creates a new user account or edits an existing one. The constructor loads
 * the account's fields and builds checkbox lists of every internal group and every role, marking
 * those the account already holds. SaveCommand copies the dialog fields into the wrapped
 * UserViewModel, validates them through the IDataErrorInfo indexer, and then either creates or
 * updates the account. It then applies group and role changes to the site, instrument and project
 * roots. If the current user edits their own account and would lose site access control, a warning
 * is shown and the role assignments are not saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Presentation;
using Agilent.CyvaVik.UI.Infrastructure.Security;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users
{
    public class UserDetailsViewModel : DialogContentViewModel, IValidationSource, IDataErrorInfo
    {
        /// <summary>
        /// Maximum lengths enforced by the indexer. Each check fails only when the value is longer
        /// than the limit, so a 50-character name passes and a 51-character one does not.
        /// </summary>
        protected const int NameLenghtLimit = 50;
        protected const int DescriptionLenghtLimit = 1000;
        protected const int EmailLenghtLimit = 100;
        protected const int ContactInfoLenghtLimit = 255;
        protected const int FullNameLenghtLimit = 100;

        /// <summary>
        /// Read once from the user security policy in the constructor, so a policy change while the
        /// dialog is open does not affect validation.
        /// </summary>
        private readonly int _minimumPasswordLength;
        private string _name;
        private string _description;
        private string _fullName;
        private string _email;
        private string _contactInformation;
        private int _passwordExpiration;
        private bool _isDisabled;
        private bool _canNotChangePassword;
        private readonly UserViewModel _user;
        private readonly bool _isNew;
        /// <summary>
        /// Set by InitializeData and used by CreateNewUser; UpdateExistingUser fetches its own
        /// connection from the pool instead.
        /// </summary>
        private Connection _connection;

        public bool IsNew
        {
            get { return _isNew; }
        }
        public PropertyWatchCollection<GroupSelectionViewModel> Groups { get; private set; }

        public PropertyWatchCollection<RoleSelectionViewModel> Roles { get; private set; }

        private bool _canEditUserDetails;
        public bool CanEditUserDetails
        {
            get { return _canEditUserDetails; }
            set { SetValue(ref _canEditUserDetails, value, () => CanEditUserDetails); }
        }

        private bool _mustChangePassword = true;
        public bool MustChangePassword
        {
            get { return _mustChangePassword; }
            set
            {
                SetValue(ref _mustChangePassword, value, () => MustChangePassword);
            }
        }

        /// <summary>
        /// Setting this to true also clears MustChangePassword and disables its checkbox, so the
        /// two flags can never both be on. Setting it back to false re-enables the checkbox but
        /// leaves MustChangePassword unchanged.
        /// </summary>
        public bool CanNotChangePassword
        {
            get { return _canNotChangePassword; }
            set
            {
                SetValue(ref _canNotChangePassword, value, () => CanNotChangePassword);
                if (_canNotChangePassword)
                {
                    MustChangePassword = false;
                    MustChangePasswordEnabled = false;
                }
                else
                {
                    MustChangePasswordEnabled = true;
                }
            }
        }

        private bool _mustChangePasswordEnabled = true;
        public bool MustChangePasswordEnabled
        {
            get { return _mustChangePasswordEnabled; }
            set
            {
                SetValue(ref _mustChangePasswordEnabled, value, () =>  MustChangePasswordEnabled);
            }
        }

        /// <summary>
        /// True for a new account. For an existing account it is true only when that account is not
        /// the logged-on user, which stops users from disabling themselves. It asks the connection
        /// pool on every read.
        /// </summary>
        public bool CanChangeDisabled
        {
            get { return IsNew || _user.Id != ConnectionPool.GetConnection().CurrentUser.UserId; }
        }

        public bool IsDisabled
        {
            get { return _isDisabled; }
            set { SetValue(ref _isDisabled, value, () => IsDisabled); }
        }

        /// <summary>
        /// Read straight from the wrapped user and never edited here.
        /// </summary>
        public bool IsTemporaryLocked
        {
            get { return _user.TemporaryLocked; }
        }

        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// Values of one million or more display as the "never" text. Any unparsable input is
        /// stored as -1, so "abc" becomes -1 and then fails the PasswordExpiration check in the
        /// indexer.
        /// </summary>
        public string PasswordExpiration
        {
            get
            {
                return _passwordExpiration >= 1000000
                    ? UIElements.PasswordExpirationNever
                    : _passwordExpiration.ToString();
            }
            set
            {
                if (!int.TryParse(value, out _passwordExpiration))
                {
                    _passwordExpiration = -1;
                }
                OnPropertyChanged(() => PasswordExpiration);
            }
        }

        public string Email
        {
            get { return _email; }
            set { SetValue(ref _email, value, () => Email); }
        }


        public string ContactInformation
        {
            get { return _contactInformation; }
            set { SetValue(ref _contactInformation, value, () => ContactInformation); }
        }


        public string FullName
        {
            get { return _fullName; }
            set { SetValue(ref _fullName, value, () => FullName); }
        }

        public string Description
        {
            get { return _description; }
            set { SetValue(ref _description, value, () => Description); }
        }

        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value, () => Name); }
        }

        private string _password;

        /// <summary>
        /// Null is returned as an empty string, so the length and comparison checks in the indexer
        /// never see null.
        /// </summary>
        public string Password
        {
            get { return _password ?? string.Empty; }
            set { SetValue(ref _password, value, () => Password); }
        }

        private string _passwordConfirmation;

        public string PasswordConfirmation
        {
            get { return _passwordConfirmation ?? string.Empty; }
            set { SetValue(ref _passwordConfirmation, value, () => PasswordConfirmation); }
        }

        private bool _changePasswordOnSave;
        /// <summary>
        /// Used only for existing accounts. When false, the password fields are neither validated
        /// nor written on save.
        /// </summary>
        public bool ChangePasswordOnSave
        {
            get { return _changePasswordOnSave; }
            set { SetValue(ref _changePasswordOnSave, value, () => ChangePasswordOnSave); }
        }

        /// <summary>
        /// Creates a blank account; IsNew is true and the password is required by validation.
        /// </summary>
        public UserDetailsViewModel()
            : this(new UserViewModel(), true)
        {
        }

        public UserDetailsViewModel(UserViewModel user)
            : this(user, false)
        {
        }

        /// <summary>
        /// The order matters here. _user must be assigned before InitializeData and
        /// UpdateViewModelData read it, and the ManageSecurity check runs before any security data
        /// is loaded.
        /// </summary>
        private UserDetailsViewModel(UserViewModel user, bool isNew)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            _isNew = isNew;
            Title = isNew ? UIElements.TitleCreateUser : UIElements.TitleEditUser;
            _user = user;
            SaveCommand = new RelayCommand<object>(SaveUser);

            var connection = ConnectionPool.GetConnection();
            connection.Root.CheckPermissions(WellKnownPermissions.Administration.ManageSecurity);
            var userSecuritySettingsManager = new UserSecuritySettingsManager(connection);
            var primarySecurityPolicy = userSecuritySettingsManager.GetUserSecurityPolicy();
            _minimumPasswordLength = primarySecurityPolicy.MinimumPasswordLength;
            // When user management is disabled, the detail fields are not written on save and
            // PropertiesToValidate returns nothing.
            CanEditUserDetails = connection.Security.IsUserManagementEnabled;
            InitializeData(connection);
            UpdateViewModelData();
        }

        /// <summary>
        /// Builds one selection entry per internal group and per role. A new account has no
        /// OriginalUser, so every entry starts unselected.
        /// </summary>
        private void InitializeData(Connection connection)
        {
            _connection = connection;
            IEnumerable<InternalGroup> userGroups = null;
            if (_user.OriginalUser != null)
            {
                // Groups are matched by id through IdComparer rather than by reference, because
                // the mapped user and GetAllInternalGroups return separate objects.
                User mappedUser = connection.Security.GetMappedUserById(_user.Id);
                userGroups = mappedUser.InternalGroups;
            }
            IEnumerable<InternalGroup> allGroups = connection.Security.GetAllInternalGroups();
            var groupVMs = new List<GroupSelectionViewModel>();
            foreach (InternalGroup group in allGroups)
            {
                var vm = new GroupSelectionViewModel(group)
                             {
                                 IsSelected = (userGroups != null && userGroups.Contains(group, InternalGroup.IdComparer))
                             };
                groupVMs.Add(vm);
            }
            // Only IsSelected is watched. UpdateUserSettings later walks AffectedObjects of these
            // collections rather than every entry.
            Groups = new PropertyWatchCollection<GroupSelectionViewModel>(groupVMs, new[] { "IsSelected" });
            OnPropertyChanged(() => Groups);

            IEnumerable<Role> allRoles = connection.Security.GetAllRoles();

            var roleVMs = new List<RoleSelectionViewModel>();

            // The user's role assignment, if any, is looked up on each of the three roots by
            // principal id. A missing assignment leaves that root's roles unselected.
            RoleAssignment siteRa = _user.OriginalUser == null
                                        ? null
                                        : connection.ReadRoot().RoleAssignments.FirstOrDefault(
                                            a => a.Member.PrincipalId == _user.OriginalUser.PrincipalId);
            RoleAssignment instRa = _user.OriginalUser == null
                                        ? null
                                        : connection.Instruments.ReadRoot().RoleAssignments.FirstOrDefault(
                                            a => a.Member.PrincipalId == _user.OriginalUser.PrincipalId);
            RoleAssignment projRa = _user.OriginalUser == null
                                        ? null
                                        : connection.Projects.ReadRoot().RoleAssignments.FirstOrDefault(
                                            a => a.Member.PrincipalId == _user.OriginalUser.PrincipalId);
            // A role is checked if any of the three roots assigns it to the user. For example, a
            // role held only on the projects root still shows as selected.
            foreach (Role r in allRoles)
            {
                bool isSelectedBySiteRa = siteRa != null && siteRa.Roles.Contains(r);
                bool isSelectedByInstRa = instRa != null && instRa.Roles.Contains(r);
                bool isSelectedByProjRa = projRa != null && projRa.Roles.Contains(r);
                roleVMs.Add(new RoleSelectionViewModel(r)
                {
                    IsSelected = isSelectedBySiteRa || isSelectedByInstRa || isSelectedByProjRa ? true : false
                });
            }
            Roles = new PropertyWatchCollection<RoleSelectionViewModel>(roleVMs, new[] { "IsSelected" });
            OnPropertyChanged(() => Roles);
        }

        /// <summary>
        /// Copies the fields into _user before validating, so _user holds the edited values even
        /// when validation fails. On a validation error or a failed create, the method returns
        /// without Close, which leaves the dialog open for correction.
        /// </summary>
        private void SaveUser(object arg)
        {
            try
            {
                UpdateModelData();
                Error = DataValidator.Validate(this);
                if (!string.IsNullOrEmpty(Error))
                {
                    ServiceFactory.StandardDialogs.ShowInformationDialog(Error);
                    return;
                }

                if (_isNew)
                {
                    if (!CreateNewUser())
                    {
                        return;
                    }
                }
                else
                {
                    UpdateExistingUser();
                }
                // Reached only after a successful create or update; any exception skips it.
                Close(true);
            }
            catch (SharedServices.PasswordIsTooShortException)
            {
                ErrorHandler.Handle(ValidationMessages.PasswordTooShort);
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToSaveUserData, ex);
            }
        }

        /// <summary>
        /// Returns false only when the name is already taken, which keeps the dialog open. Any
        /// other exception goes up to SaveUser.
        /// </summary>
        private bool CreateNewUser()
        {
            var user = new User
            {
                Name = _user.Name,
                Description = _user.Description,
                FullName = _user.FullName,
                Email = _user.Email,
                CanChangePassword = _user.CanChangePassword,
                MustChangePassword = _user.MustChangePasswordAtLogon,
                ContactInformation = _user.ContactInformation
            };
            try
            {
                // The account is created first and disabled afterwards when needed, because
                // Disable is called on the created user.
                user.Create(_connection, Password);
                if (_user.AccountEnabled == false)
                {
                    user.Disable();
                }
            }
            catch (UserAlreadyExistsException)
            {
                ErrorHandler.Handle(String.Format(Errors.FailedToCreateUserTitle, _user.Title), Errors.UserAlreadyExistsInTheSystem);
                return false;
            }

            // Memberships are applied before UserCreatedEvent is published, so listeners receive
            // the user after its groups and roles are set.
            UpdateUserSettings(user, _connection);
            ServiceFactory.Events.GetEvent<UserCreatedEvent>().Publish(user);

            return true;
        }

        /// <summary>
        /// Loads a fresh mapped user rather than reusing OriginalUser. Name is never copied, so an
        /// existing account cannot be renamed here.
        /// </summary>
        private void UpdateExistingUser()
        {
            Connection connection = ConnectionPool.GetConnection();
            User user = connection.Security.GetMappedUserById(_user.Id);
            // Detail fields, the password and the enabled state are written only when user
            // management is enabled. Group and role changes below are applied either way.
            if (CanEditUserDetails)
            {
                user.Description = _user.Description;
                user.FullName = _user.FullName;
                user.Email = _user.Email;
                user.CanChangePassword = _user.CanChangePassword;
                user.MustChangePassword = _user.MustChangePasswordAtLogon;
                if (_changePasswordOnSave)
                {
                    user.SetPassword(Password);
                }
                user.ContactInformation = _user.ContactInformation;
                user.Update();
                // Enable or Disable is called only when the stored state differs from the edited
                // one.
                if (user.AccountEnabled != _user.AccountEnabled)
                {
                    if (_user.AccountEnabled)
                    {
                        user.Enable();
                    }
                    else
                    {
                        user.Disable();
                    }
                }
                ServiceFactory.Events.GetEvent<UserUpdatedEvent>().Publish(user);
            }
            UpdateUserSettings(user, connection);
        }

        /// <summary>
        /// Applies the enabled state, group membership and role changes in that order. The group
        /// changes are written at once through each group's Update, while the role changes are only
        /// staged on the three roots until the Save calls at the end.
        /// </summary>
        private void UpdateUserSettings(User user, Connection connection)
        {
            if (user.AccountEnabled != _user.AccountEnabled)
            {
                if (_user.AccountEnabled)
                {
                    user.Enable();
                }
                else
                {
                    user.Disable();
                }
            }
            // Each affected group gets the user added when checked and removed when unchecked,
            // followed by Update on that group.
            foreach (GroupSelectionViewModel vm in Groups.AffectedObjects)
            {
                if (vm.IsSelected)
                {
                    vm.OriginalGroup.Users.Add(user);
                    vm.OriginalGroup.Update();
                }
                else
                {
                    vm.OriginalGroup.Users.Remove(user);
                    vm.OriginalGroup.Update();
                }
            }

            Site site = connection.ReadRoot();
            RootLocation instrumentSite = connection.Instruments.ReadRoot();
            RootProjectGroup projectSite = connection.Projects.ReadRoot();

            // Each role type is mapped to the root that holds it. Site and FileSystem roles share
            // the site root, and role types not listed here are skipped.
            foreach (RoleSelectionViewModel vm in Roles.AffectedObjects)
            {
                ISecurableObject syst;
                switch (vm.OriginalRole.Type)
                {
                    case Subsystem.Administrative:
                    case Subsystem.None:
                        syst = site;
                        break;
                    case Subsystem.Instrument:
                        syst = instrumentSite;
                        break;
                    case Subsystem.Project:
                        syst = projectSite;
                        break;
                    default:
                        syst = null;
                        break;
                }
                if (syst != null)
                {
                    if (vm.IsSelected)
                    {
                        syst.RoleAssignments.Add(new RoleAssignment(user, vm.OriginalRole));
                    }
                    else
                    {
                        syst.RoleAssignments.Remove(new RoleAssignment(user, vm.OriginalRole));
                    }
                }
            }

            // Runs only when the edited account is the logged-on user. It reads the site
            // assignments after the adds and removes above, so it sees the permissions the user
            // would have once saved.
            if (user.Id == connection.CurrentUser.UserId)
            {
                IEnumerable<int> principals = user.GetUserPrincipalIds();
                // Collects every permission from site roles assigned to any of the user's
                // principal ids. Permission.KeyComparer then looks for site access control among
                // them.
                IEnumerable<Permission> permissions = site.RoleAssignments
                    .Where(a => principals.Contains(a.Member.PrincipalId))
                    .SelectMany(a => a.Roles, (RoleAssignment a, Role r) => new { a, r })
                    .SelectMany(a => a.r.Permissions, (a, p) => p);
                bool canSetSitePermissions = permissions.Contains(WellKnownPermissions.Site.AccessControl, Permission.KeyComparer);
                if (!canSetSitePermissions)
                {
                    ServiceFactory.StandardDialogs.ShowWarningDialog(Messages.CannotRemovePermissionsForYourself);
                    // This return skips all three Save calls, so none of the role changes are
                    // saved. Group changes were already written through Update before this point.
                    return;
                }
            }

            // The roots are saved in this order: instruments, projects, then site.
            instrumentSite.RoleAssignments.Save();
            projectSite.RoleAssignments.Save();
            site.RoleAssignments.Save();
        }

        /// <summary>
        /// Copies the dialog fields into _user and turns the two negated flags back: IsDisabled
        /// becomes AccountEnabled = false, and CanNotChangePassword becomes CanChangePassword =
        /// false.
        /// </summary>
        private void UpdateModelData()
        {
            _user.Name = Name;
            _user.Description = Description;
            _user.FullName = FullName;
            _user.Email = Email;
            _user.AccountEnabled = !IsDisabled;
            _user.MustChangePasswordAtLogon = MustChangePassword;
            _user.CanChangePassword = !CanNotChangePassword;
            _user.ContactInformation = ContactInformation;
        }

        /// <summary>
        /// Runs as the last step of the constructor. MustChangePassword is set before
        /// CanNotChangePassword, so an account that cannot change its password ends up with
        /// MustChangePassword cleared, whatever the stored value was.
        /// </summary>
        private void UpdateViewModelData()
        {
            Name = _user.Name;
            Description = _user.Description;
            FullName = _user.FullName;
            Email = _user.Email;
            IsDisabled = !_user.AccountEnabled;
            MustChangePassword = _user.MustChangePasswordAtLogon;
            CanNotChangePassword = !_user.CanChangePassword;
            ContactInformation = _user.ContactInformation;
        }

        /// <summary>
        /// Returns an empty list when user details cannot be edited.
        /// </summary>
        public IEnumerable<string> PropertiesToValidate
        {
            get
            {
                if (!CanEditUserDetails)
                {
                    return new string[0];
                }

                return new[] { "Name", "Description", "Email", "FullName", "ContactInformation", "PasswordExpiration", "Password" };
            }
        }

        /// <summary>
        /// IDataErrorInfo indexer: returns the message for the named property, or null when it is
        /// valid. Property names not listed here are always valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name":
                        {
                            // Name is the only field that is required; null or empty fails.
                            if (string.IsNullOrEmpty(Name))
                            {
                                return ValidationMessages.UserNameIsEmpty;
                            }
                            if (Name.Length > NameLenghtLimit)
                            {
                                return ValidationMessages.UserNameIsTooLong;
                            }
                        }
                        break;
                    case "Description":
                        {
                            if (Description != null && Description.Length > DescriptionLenghtLimit)
                            {
                                return ValidationMessages.UserDescriptionIsTooLong;
                            }
                        }
                        break;
                    case "Email":
                        {
                            // An empty email is accepted. A non-empty one must be within the
                            // length limit and match EmailValidator.
                            if (!string.IsNullOrEmpty(Email))
                            {
                                if (Email.Length > EmailLenghtLimit)
                                {
                                    return ValidationMessages.UserEmailIsTooLong;
                                }

                                if (!EmailValidator.IsMatch(Email))
                                {
                                    return ValidationMessages.UserEmailIsEmptyOrInvalid;
                                }
                            }
                        }
                        break;
                    case "FullName":
                        {
                            if (FullName != null && FullName.Length > FullNameLenghtLimit)
                            {
                                return ValidationMessages.UserFullNameIsTooLong;
                            }
                        }
                        break;
                    case "ContactInformation":
                        {
                            if (ContactInformation != null && ContactInformation.Length > ContactInfoLenghtLimit)
                            {
                                return ValidationMessages.UserContactInformationIsTooLong;
                            }
                        }
                        break;
                    case "PasswordExpiration":
                        {
                            // Only the -1 stored for unparsable input can fail here, because any
                            // number of zero or more passes.
                            if (_passwordExpiration < 0)
                            {
                                return ValidationMessages.UserPasswordExpirationMusBePositiveOrZero;
                            }
                        }
                        break;
                    case "Password":
                        {
                            // Checked for new accounts, and for existing ones only when
                            // ChangePasswordOnSave is set.
                            if (_isNew || (!_isNew && _changePasswordOnSave))
                            {
                                // An empty password fails only when the policy minimum is above
                                // zero. With a minimum of 0, an empty password reaches the
                                // confirmation check.
                                if (string.IsNullOrEmpty(Password) && _minimumPasswordLength != 0)
                                {
                                    return ValidationMessages.UserPasswordRequired;
                                }
                                // With a minimum of 8, "abc" has length 3, so the check returns
                                // PasswordTooShort formatted with 8.
                                if (Password.Length < _minimumPasswordLength)
                                {
                                    return string.Format(ValidationMessages.PasswordTooShort, _minimumPasswordLength);
                                }
                                // The length checks run first, so the mismatch message appears
                                // only for a password that already meets the length rules.
                                if (Password != PasswordConfirmation)
                                {
                                    return ValidationMessages.PasswordsDoNotMatch;
                                }
                            }
                        }
                        break;
                }
                return null;
            }
        }

        private string _error;
        /// <summary>
        /// Filled by SaveUser with the DataValidator result; a null or empty value means validation
        /// passed.
        /// </summary>
        public string Error
        {
            get { return _error; }
            private set { SetValue(ref _error, value, () => Error); }
        }

        /// <summary>
        /// Created once and shared by all instances. IgnoreCase lets upper-case letters match the
        /// lower-case classes, and Compiled suits repeated validation calls.
        /// </summary>
        private static readonly Regex EmailValidator = new Regex(
            "[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    }
}
