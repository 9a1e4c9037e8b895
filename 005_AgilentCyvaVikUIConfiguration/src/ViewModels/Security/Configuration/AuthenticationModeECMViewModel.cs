/*
 * Configuration view models for choosing how users sign in (ECM, internal accounts, Windows domain
 * or Windows local) and for labelling authentication and storage change actions. Each mode class
 * derives from AuthenticationModeBaseViewModel and, in its constructor, binds
 * SelectAdministratorAccountCommand to its own handler. A handler may validate the entered
 * credentials, check them against the server through ConfigurationManager, and then open a modal
 * user search whose SaveCommand writes the chosen account into the base class's
 * AdministratorLogin, AdministratorDomain, AdministratorLoginDisplayName and
 * AdministratorSetupFinished. Validation runs through each class's string indexer, which asks the
 * base indexer first. EnumResolver turns action enums into provider and storage keys for the title
 * view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Storage;
using Agilent.CyvaVik.Storage.AgilentECM;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;


namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    #region Inner type

    /// <summary>
    /// Settings for the ECM mode: server URL, credentials, account and domain, plus a lazily
    /// created repository built from them that this object owns until Dispose.
    /// </summary>
    public class AuthenticationModeECMViewModel : AuthenticationModeBaseViewModel
    {
        #region fields

        private string _serverUrl;
        private string _username;
        private string _password;
        private string _ecmAccount;
        private string _ecmDomain;
        private string _administratorLoginId;

        /// <summary>
        /// Created on the first GetRepository call and reused after that; Dispose releases it and
        /// clears the field.
        /// </summary>
        private EcmRepository _repository;

        #endregion

        #region properties

        public string ServerUrl
        {
            get { return _serverUrl; }
            set
            {
                _serverUrl = value;
                OnPropertyChanged("ServerUrl");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public string EcmAccount
        {
            get { return _ecmAccount; }
            set
            {
                _ecmAccount = value;
                OnPropertyChanged("EcmAccount");
            }
        }

        public string EcmDomain
        {
            get { return _ecmDomain; }
            set
            {
                _ecmDomain = value;
                OnPropertyChanged("EcmDomain");
            }
        }

        public string AdministratorLoginId
        {
            get { return _administratorLoginId; }
            set
            {
                _administratorLoginId = value;
                OnPropertyChanged("AdministratorLoginId");
            }
        }

        #endregion

        public AuthenticationModeECMViewModel()
        {
            // The base CanSelectAdministratorAccount predicate decides when the button is enabled;
            // this handler runs the ECM check-then-search flow.
            SelectAdministratorAccountCommand = new RelayCommand<object>(ShowSelectionAdministratorAccountDialog, CanSelectAdministratorAccount);
        }


        /// <summary>
        /// Username and domain go through the base helpers rather than being copied raw. The domain
        /// helper is given both the domain field and the username, so its result may differ from
        /// the EcmDomain field. The same helpers feed the validation indexer, so validation tests
        /// the same values that are sent.
        /// </summary>
        public AgilentECMParameters GetAuthParameters()
        {
            return new AgilentECMParameters()
            {
                Account = EcmAccount,
                Domain = GetEffectiveDomain(EcmDomain, Username),
                EcmServerUrl = ServerUrl,
                Password = Password,
                UserName = GetEffectiveUsername(Username),
            };
        }

        /// <summary>
        /// Only the first call creates the repository. Later calls still build new auth and storage
        /// parameters but discard them and return the cached instance, so edits to ServerUrl,
        /// EcmAccount or the credentials have no effect until Dispose clears the cache.
        /// </summary>
        public IRepository GetRepository()
        {
            var auth = new AuthParams()
            {
                Login = GetEffectiveUsername(Username),
                Password = Password,
                Domain = GetEffectiveDomain(EcmDomain, Username)
            };

            StorageParams storParams = new StorageParams();
            storParams.Add("ServerName", ServerUrl);
            storParams.Add("AccountName", EcmAccount);

            // The null-coalescing assignment is what makes the repository a per-object singleton.
            _repository = _repository ?? new EcmRepository(storParams, auth);
            return _repository;
        }


        /// <summary>
        /// Order matters: local field validation first, then a server check with the same
        /// parameters, and only if both pass the user search dialog opens. A failed validation
        /// already showed its message in EcmValidate, so this simply returns.
        /// </summary>
        private void ShowSelectionAdministratorAccountDialog(object arg)
        {
            if (EcmValidate() == false)
                return;

            AgilentECMParameters ecmParmeters = GetAuthParameters();

            // A new ConfigurationManager over a pooled connection is created on each invocation
            // and is not kept.
            ConfigurationManager confManager = new ConfigurationManager(ConnectionPool.GetConnection());

            if (confManager.CheckEcmParameters(ecmParmeters) == false)
            {
                // The message is formatted with the server URL the user entered.
                ServiceFactory.StandardDialogs
                              .ShowInformationDialog(Messages.UnableToConnectToEcmServer,
                                                     ecmParmeters.EcmServerUrl);
            }
            else
            {
                EcmSearchStrategy ecmStrategy = ServiceFactory.Get<EcmSearchStrategy>();
                // The search strategy must be initialized with the verified parameters before the
                // search view model uses it.
                ecmStrategy.Initialize(ecmParmeters);

                UserSingleSearchViewModel userSearchViewModel = new UserSingleSearchViewModel(ecmStrategy, SearchOptionsEnum.Users);

                // The save command can only run while an item is selected (see the predicate). An
                // empty name leaves the administrator fields unchanged, but the dialog still
                // closes.
                userSearchViewModel.SaveCommand = new RelayCommand<object>((obj) =>
                    {
                        BasicSecurityActor administrator = userSearchViewModel.SelectedItem;
                        string name = administrator.Name;

                        if (string.IsNullOrEmpty(name) == false)
                        {
                            // The display name combines the dialog's selected domain with the
                            // account name, e.g. domain "LAB" and name "admin" give "LAB\admin".
                            AdministratorLoginDisplayName = string.Format("{0}\\{1}",
                                                                          userSearchViewModel.
                                                                              SelectedDomain, name);
                            AdministratorLogin = name;
                            // The selected item is cast to NativeUserViewModel, and the stored
                            // domain and login id come from its NativeUser rather than from the
                            // search dialog.
                            AdministratorDomain = ((NativeUserViewModel)administrator).NativeUser.Domain;
                            AdministratorLoginId = ((NativeUserViewModel)administrator).NativeUser.Name;
                            // Setting this marks the administrator step as complete for the base
                            // view model.
                            AdministratorSetupFinished = true;
                        }
                        userSearchViewModel.Close(true);
                    }, (obj) => { return userSearchViewModel.SelectedItem != null; });

                ServiceFactory.UserDialogs.ShowModalWindow(userSearchViewModel);
            }
        }

        /// <summary>
        /// Turns error display on, then checks the ECM fields in list order and stops at the first
        /// failing one. Only that message is shown, so if several fields are empty the user sees
        /// one error at a time.
        /// </summary>
        public bool EcmValidate()
        {
            this.VisualizeErrors = true;

            foreach (var item in EcmPropertiesToValidate)
            {
                var errMsg = this[item];

                if (errMsg != null)
                {
                    ServiceFactory.StandardDialogs.ShowInformationDialog(errMsg);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Property names that EcmValidate checks in this order. Each name must match a case in the
        /// indexer, or that field is never checked.
        /// </summary>
        public IEnumerable<string> EcmPropertiesToValidate
        {
            get
            {
                return new string[]
                    {
                        "ServerUrl",
                        "Username",
                        "Password",
                        "EcmAccount",
                        "EcmDomain"
                    };
            }
        }

        /// <summary>
        /// Combines base validation with the ECM fields. Concat is lazy, so the base list is read
        /// each time this sequence is enumerated.
        /// </summary>
        public override IEnumerable<string> PropertiesToValidate
        {
            get { return base.PropertiesToValidate.Concat(EcmPropertiesToValidate); }
        }       

        #region overriden

        protected override string ErrorAdminAccountNotSelected
        {
            get { return Messages.AdminAccountIsNotSelected; }
        }
        /// <summary>
        /// Returns the base error for the column if there is one. Otherwise it applies the ECM
        /// "required" rule for that column. Any other name yields null, meaning valid. Username and
        /// EcmDomain are tested after the base helpers transform them, not as raw text.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string baseValidationError = base[columnName];
                if (baseValidationError != null)
                    return baseValidationError;

                switch (columnName)
                {
                    case "ServerUrl": if (string.IsNullOrEmpty(ServerUrl)) return ValidationMessages.EcmServerUrlIsRequired; break;

                    case "Username": if (string.IsNullOrEmpty(GetEffectiveUsername(Username))) return ValidationMessages.EcmUsernameIsRequired; break;

                    case "Password": if (string.IsNullOrEmpty(Password)) return ValidationMessages.EcmPasswordIsRequired; break;

                    case "EcmAccount": if (string.IsNullOrEmpty(EcmAccount)) return ValidationMessages.EnterEcmAccountIsRequired; break;

                    case "EcmDomain": if (string.IsNullOrEmpty(GetEffectiveDomain(EcmDomain, Username))) return ValidationMessages.EcmDomainIsRequired; break;
                }
                return null;

            }
        }

        /// <summary>
        /// Releases the cached repository and clears the field, so a later GetRepository call
        /// builds a fresh one from the current settings.
        /// </summary>
        public override void Dispose()
        {
            if (_repository != null)
            {
                _repository.Dispose();
                _repository = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Internal-account mode: the administrator is created through a dialog, not chosen from a
    /// directory, and the password is kept on this view model.
    /// </summary>
    public class AuthenticationModeInternalViewModel : AuthenticationModeBaseViewModel
    {
        #region fields

        string _administratorPassword;

        #endregion

        #region properties
        public string AdministratorPassword
        {
            get { return _administratorPassword; }
            set
            {
                _administratorPassword = value;
                OnPropertyChanged("AdministratorPassword");
            }
        }
        #endregion

        public AuthenticationModeInternalViewModel()
        {
            SelectAdministratorAccountCommand = new RelayCommand<object>(CreateAdministrator, CanSelectAdministratorAccount);
        }

        /// <summary>
        /// The dialog is pre-filled with the current login. Its result becomes
        /// AdministratorSetupFinished, so cancelling marks setup as unfinished and leaves login,
        /// display name and password unchanged.
        /// </summary>
        private void CreateAdministrator(object arg)
        {
            AuthenticationInternalAdminDialog dialog = new AuthenticationInternalAdminDialog();
            dialog.AdministrationName = AdministratorLogin;

            AdministratorSetupFinished = ServiceFactory.UserDialogs.ShowModalWindow(dialog);
            if (AdministratorSetupFinished == true)
            {
                AdministratorLogin = dialog.AdministrationName;
                // Falls back to the login name when no full name was entered, e.g. name "admin"
                // with an empty full name displays "admin".
                AdministratorLoginDisplayName = string.IsNullOrEmpty(dialog.AdministrationFullName) ? dialog.AdministrationName : dialog.AdministrationFullName;
                AdministratorPassword = dialog.AdministrationPassword;
            }
        }

        /// <summary>
        /// Supplies the mode-specific message the base class uses when no administrator has been
        /// set up.
        /// </summary>
        protected override string ErrorAdminAccountNotSelected
        {
            get { return Messages.AdministratorAccountCreationRequest; }
        }

        public override void Dispose()
        {
        }
    }
    /// <summary>
    /// Windows domain mode: domain credentials are checked against the domain before a domain user
    /// is chosen as administrator.
    /// </summary>
    public class AuthenticationModeWindowsDomainViewModel : AuthenticationModeBaseViewModel
    {
        #region fields
        string _domain;
        string _login;
        string _password;

        #endregion

        #region properties
        public string Domain
        {
            get { return _domain; }
            set
            {
                // Unlike the ECM properties, these setters raise change notifications only when
                // the value actually changes.
                if (value != _domain)
                {
                    _domain = value;
                    OnPropertyChanged("Domain");
                }
            }
        }

        public string Login
        {
            get { return _login; }
            set
            {
                if (value != _login)
                {
                    _login = value;
                    OnPropertyChanged("Login");
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (value != _password)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }
        #endregion


        public AuthenticationModeWindowsDomainViewModel()
        {
            SelectAdministratorAccountCommand = new RelayCommand<object>(ShowSelectionAdministratorAccountDialog, CanSelectAdministratorAccount);
        }

        /// <summary>
        /// Builds the credentials sent to the domain check and to the search strategy, using the
        /// same base helpers as the validation indexer.
        /// </summary>
        public WindowsAuthParameters GetAuthParameters()
        {
            return new WindowsAuthParameters()
                {
                    Domain = GetEffectiveDomain(Domain, Login),
                    Password = Password,
                    UserName = GetEffectiveUsername(Login)
                };
        }

        /// <summary>
        /// Same validate, check and search order as the ECM flow, but it validates only the domain
        /// fields through ConfigValidate and reports a fixed credentials error on failure.
        /// </summary>
        private void ShowSelectionAdministratorAccountDialog(object arg)
        {
            if (ConfigValidate() == false)
                return;

            WindowsAuthParameters winParmeters = GetAuthParameters();
            ConfigurationManager confManager = new ConfigurationManager(ConnectionPool.GetConnection());

            if (confManager.CheckWinDomainParameters(winParmeters) == false)
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Errors.FailedToValidateWindowsDomainCredentials);
            }
            else
            {
                WindowsDomainSearchStrategy winStrategy = ServiceFactory.Get<WindowsDomainSearchStrategy>();
                winStrategy.Initialize(winParmeters);

                UserSingleSearchViewModel userSearchViewModel = new UserSingleSearchViewModel(winStrategy, SearchOptionsEnum.Users);
                // The search dialog starts on the effective domain in upper case, e.g. "lab"
                // becomes "LAB", which also becomes the prefix of the display name.
                userSearchViewModel.SelectedDomain = winParmeters.Domain.ToUpper();

                userSearchViewModel.SaveCommand = new RelayCommand<UserSingleSearchViewModel>(obj =>
                    {
                        BasicSecurityActor administrator = userSearchViewModel.SelectedItem;
                        string name = administrator.Name;

                        if (string.IsNullOrEmpty(name) == false)
                        {
                            NativeUserViewModel nativeUser = administrator as NativeUserViewModel;

                            // With a description the display name is "DOMAIN\name (description)",
                            // e.g. "LAB\admin (Lab administrator)". Without one it is only the
                            // bare name, with no domain prefix.
                            if (string.IsNullOrEmpty(administrator.Description) == false)
                            {
                                AdministratorLoginDisplayName = string.Format("{0}\\{1} ({2})",
                                                        userSearchViewModel.SelectedDomain,
                                                        administrator.Name,
                                                        administrator.Description);
                            }
                            else
                            {
                                AdministratorLoginDisplayName = string.Format("{0}", name);
                            }

                            AdministratorLogin = name;
                            // The domain is read through a cast to NativeUserViewModel, while
                            // setup is only marked finished when the `as` conversion above
                            // produced a NativeUserViewModel.
                            AdministratorDomain = ((NativeUserViewModel)administrator).NativeUser.Domain;
                            AdministratorSetupFinished = (nativeUser != null);
                        }
                        userSearchViewModel.Close(true);
                    }, (UserSingleSearchViewModel obj) => { return userSearchViewModel.SelectedItem != null; });

                ServiceFactory.UserDialogs.ShowModalWindow(userSearchViewModel);
            }
        }

        /// <summary>
        /// Shows only the first failing field's message and returns false; true means Domain, Login
        /// and Password all passed both the base and the domain checks.
        /// </summary>
        public bool ConfigValidate()
        {
            this.VisualizeErrors = true;

            foreach (var item in ConfigPropertiesToValidate)
            {
                var errMsg = this[item];
                
                if (errMsg != null)
                {
                    ServiceFactory.StandardDialogs.ShowInformationDialog(errMsg);
                    return false;
                }
            }
            return true;
        }

        public IEnumerable<string> ConfigPropertiesToValidate
        {
            get
            {
                return new string[]
                    {
                        "Domain",
                        "Login",
                        "Password"
                    };
            }
        }

        /// <summary>
        /// ToArray materializes the combined base and domain list once per property read.
        /// </summary>
        public override IEnumerable<string> PropertiesToValidate
        {
            get { return base.PropertiesToValidate.Concat(ConfigPropertiesToValidate).ToArray(); }
        }

        /// <summary>
        /// Base errors take priority. Login and Domain are tested after the base helpers transform
        /// them, so the user's entered text alone does not decide validity.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string baseValidationError = base[columnName];
                if (baseValidationError != null)
                    return baseValidationError;

                switch (columnName)
                {
                    case "Login": if (string.IsNullOrEmpty(GetEffectiveUsername(Login))) return ValidationMessages.UsernameIsRequired; break;

                    case "Password": if (string.IsNullOrEmpty(Password)) return ValidationMessages.PasswordIsRequired; break;

                    case "Domain": if (string.IsNullOrEmpty(GetEffectiveDomain(Domain, Login))) return ValidationMessages.WindowsDomainIsRequired; break;
                }
                return null;
            }
        }

        public override void Dispose()
        {
        }
    }
    /// <summary>
    /// Windows local mode: the administrator is picked from local accounts with no credential
    /// validation or connection check first.
    /// </summary>
    public class AuthenticationModeWindowsLocalViewModel : AuthenticationModeBaseViewModel
    {
        public AuthenticationModeWindowsLocalViewModel()
        {
            SelectAdministratorAccountCommand = new RelayCommand<object>(ShowSelectionAdministratorAccountDialog, CanSelectAdministratorAccount);
        }

        private void ShowSelectionAdministratorAccountDialog(object arg)
        {
            // The strategy is used as returned by ServiceFactory, without an Initialize call,
            // unlike the domain and ECM flows.
            WindowsLocalSearchStrategy winLocalStrategy = ServiceFactory.Get<WindowsLocalSearchStrategy>();
            
            UserSingleSearchViewModel userSearchViewModel = new UserSingleSearchViewModel(winLocalStrategy, SearchOptionsEnum.Users);
            
            userSearchViewModel.SaveCommand = new RelayCommand<UserSingleSearchViewModel>(
                (UserSingleSearchViewModel obj) =>
                {
                    BasicSecurityActor administrator = userSearchViewModel.SelectedItem;
                    string name = administrator.Name;
                    
                    if (string.IsNullOrEmpty(name) == false)
                    {
                        NativeUserViewModel nativeUser = administrator as NativeUserViewModel;

                        if (string.IsNullOrEmpty(administrator.Description) == false)
                        {
                            // Local accounts have no domain prefix: "name (description)" when a
                            // description exists, otherwise just the name.
                            AdministratorLoginDisplayName = string.Format("{0} ({1})",
                                                administrator.Name,
                                                administrator.Description);
                        }
                        else
                        {
                            AdministratorLoginDisplayName = string.Format("{0}", name);
                        }

                        AdministratorLogin = name;
                        // Only the login and display name are set here; AdministratorDomain is
                        // left as it was. Setup counts as finished only for a NativeUserViewModel
                        // selection.
                        AdministratorSetupFinished = (nativeUser != null);
                    }
                    userSearchViewModel.Close(true);
                },
                (UserSingleSearchViewModel obj) =>
                {
                    return userSearchViewModel.SelectedItem != null;

                });

            ServiceFactory.UserDialogs.ShowModalWindow(userSearchViewModel);
        }
        public override void Dispose()
        {
        }
    }

    /// <summary>
    /// Pairs an authentication change action with its display title.
    /// </summary>
    public class ChangeAuthenticationProviderTypeViewModel : BaseViewModel
    {
        private AuthenticationActionType _action;
        public string Title
        {
            get;
            private set;
        }
        /// <summary>
        /// Title has a private setter and changes only through this setter, so it always matches
        /// the last Action assigned.
        /// </summary>
        public AuthenticationActionType Action
        {
            set
            {
                this._action = value;
                this.Title = ChangeAuthenticationProviderTypeViewModel.GetName(value);
            }
            get
            {
                return this._action;
            }
        }

        /// <summary>
        /// KeepCurrent must be handled before the resolver, because EnumResolver has no case for it
        /// and would throw NotSupportedException. Every other value is mapped to a provider key,
        /// and the name shown is looked up from that key.
        /// </summary>
        public static string GetName(AuthenticationActionType type)
        {
            if (AuthenticationActionType.KeepCurrent == type)
                return UIElements.KeepCurrent;

            var providerKey = EnumResolver.ResolveAuthenticationProvider(type);
            return AuthenticationProviderTypeNames.GetName(providerKey);
        }
    }

    /// <summary>
    /// Storage counterpart of the authentication title view model: setting Action recomputes Title.
    /// </summary>
    public class ChangeStorageTypeViewModel : BaseViewModel
    {
        private StorageActionType _action;
        public string Title
        {
            get;
            private set;
        }
        public StorageActionType Action
        {
            set
            {
                this._action = value;
                this.Title = ChangeStorageTypeViewModel.GetName(value);
            }
            get
            {
                return this._action;
            }
        }

        /// <summary>
        /// As with authentication, KeepCurrent is answered from UIElements first, since
        /// ResolveStorageType throws for any value outside Filesystem, UNC and ECM.
        /// </summary>
        public static string GetName(StorageActionType type)
        {
            if (StorageActionType.KeepCurrent == type)
                return UIElements.KeepCurrent;

            var storageKey = EnumResolver.ResolveStorageType(type);
            return SupportedStorageTypes.GetName(storageKey);
        }
    }

    /// <summary>
    /// Maps UI action enums to the provider and storage keys the rest of the system uses. The
    /// mappings are one-to-one, and any unlisted value throws NotSupportedException instead of
    /// falling back to a default.
    /// </summary>
    public static class EnumResolver
    {
        public static AuthenticationProviderType ResolveAuthenticationProvider(AuthenticationActionType type)
        {
            switch(type)
            {
                case AuthenticationActionType.NoSecurity : return AuthenticationProviderType.NoSecurity;
                case AuthenticationActionType.Internal: return AuthenticationProviderType.Internal;
                case AuthenticationActionType.WindowsDomain: return AuthenticationProviderType.WindowsDomain;
                case AuthenticationActionType.WindowsLocal: return AuthenticationProviderType.WindowsLocal;
                case AuthenticationActionType.ECM: return AuthenticationProviderType.ECM;
                default:
                    throw new NotSupportedException("provider type is not supported");
            }
        }

        /// <summary>
        /// The storage keys come from the SupportedStorageTypes members instead of being built
        /// here, so the names looked up later use the same values.
        /// </summary>
        public static StorageType ResolveStorageType(StorageActionType type)
        {
            switch(type)
            {
                case StorageActionType.Filesystem : return SupportedStorageTypes.FS;
                case StorageActionType.UNC: return SupportedStorageTypes.UNC;
                case StorageActionType.ECM: return SupportedStorageTypes.ECM;
                default:
                    throw new NotSupportedException("storage type is not supported");
            }
        }
    }
    
    #endregion
}
