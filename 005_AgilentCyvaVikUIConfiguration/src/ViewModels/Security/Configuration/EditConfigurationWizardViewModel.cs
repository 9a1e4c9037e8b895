/*
 * Drives a multi-step dialog that changes the system's authentication provider, its storage
 * location, or both, and then restarts the application. The constructor reads the server system
 * type, the current storage and the current provider through ConfigurationManager. Choosing a
 * provider action rebuilds the provider-specific editor and refills the storage actions, and
 * choosing a storage action rewrites NewStorage. Next and Previous walk the WizardSteps enum,
 * skipping pages with nothing to edit, validating on leave and resolving CurrentRepository when
 * leaving the provider page. Save applies the changes through ConfigurationManager, in a single
 * call when both apply.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using Agilent.CyvaVik.Administration.Data;
    using Agilent.CyvaVik.Security.Data;
    using Agilent.CyvaVik.Exceptions;
    using Agilent.CyvaVik.SharedServices.Administration;
    using Agilent.CyvaVik.Storage;
    using Agilent.CyvaVik.UI.Controls;
    using Agilent.CyvaVik.UI.Configuration;
    using Agilent.CyvaVik.UI.Infrastructure;
    using Agilent.CyvaVik.UI.Infrastructure.Events;
    using Agilent.CyvaVik.UI.Infrastructure.Tools;
    using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

    using Microsoft.Practices.Composite.Presentation.Events;
    using Agilent.CyvaVik.UI.Configuration.Properties;

    public class EditConfigurationWizardViewModel : DialogContentViewModel, IValidationSource, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Target provider type. It starts equal to CurrentAuthProvider and is recomputed each time
        /// SelectedProviderAction is set; BuildNewProviderDescription and OnSaveCommand read it.
        /// </summary>
        private AuthenticationProviderType _newProvider;

        private ChangeAuthenticationProviderTypeViewModel _selectedProviderAction;

        private string _newAuthProviderName;

        /// <summary>
        /// True only when the server system type is Workstation; for non-ECM providers it selects
        /// the filesystem choices rather than the UNC ones.
        /// </summary>
        private readonly bool _isWorkstation;

        private readonly ServerSystemType _systemType;

        /// <summary>
        /// Backing field for Error; holds the last message produced by step validation in
        /// OnNextStep.
        /// </summary>
        private string _error;

        private ChangeStorageTypeViewModel _selectedStorageAction;

        private StorageConfigViewModel _newStorage;

        /// <summary>
        /// Backing field of Step; its enum order drives CanPrevStep and CanGoNextStep.
        /// </summary>
        private WizardSteps _step;

        #endregion

        #region Properties

        public AuthenticationProviderType CurrentAuthProvider { get; private set; }

        public string CurrentAuthProviderName { get; private set; }

        public ObservableCollection<ChangeAuthenticationProviderTypeViewModel> AvailableProviderAction { get; private set; }

        public ChangeAuthenticationProviderTypeViewModel SelectedProviderAction
        {
            get
            {
                return this._selectedProviderAction;
            }

            // The order matters: _newProvider is resolved first because the two following calls
            // take it. PopulateAndSelectStorageActions also reselects a storage action, so every
            // provider change resets the storage choice and NewStorage.
            set
            {
                this._selectedProviderAction = value;

                // new provider type selected
                this._newProvider = this.ResolveNewProviderType(value.Action);

                // update auth provider view model
                this.UpdateAuthProviderViewModel(this._newProvider);

                // update available filter item
                this.PopulateAndSelectStorageActions(this._newProvider);

                // compute changed Auth provider
                this.NewAuthProviderName = AuthenticationProviderTypeNames.GetName(this._newProvider);

                this.OnPropertyChanged("SelectedProviderAction");
            }
        }

        public AuthenticationModeBaseViewModel AuthProviderViewModel { get; private set; }

        public string NewAuthProviderName
        {
            get
            {
                return this._newAuthProviderName;
            }

            private set
            {
                this.SetValue(ref this._newAuthProviderName, value, "NewAuthProviderName");
            }
        }

        /// <summary>
        /// Must run after InitializeStorageInfo, because setting SelectedProviderAction at its end
        /// fills AvailableStorageActions and rewrites NewStorage, both of which that method
        /// creates.
        /// </summary>
        private void InitializeProviders()
        {
            var config = new ConfigurationManager(ConnectionPool.GetConnection());

            // get current auth provider
            this.CurrentAuthProvider = config.GetCurrentAuthProviderType();
            this.CurrentAuthProviderName = AuthenticationProviderTypeNames.GetName(this.CurrentAuthProvider);
            // Seeded here so that _newProvider equals the current provider before any selection is
            // made.
            this._newProvider = this.CurrentAuthProvider;

            // get available auth providers
            this.AvailableProviderAction = new ObservableCollection<ChangeAuthenticationProviderTypeViewModel>();
            // Adds one action entry per AuthenticationActionType value, in enum declaration order.
            foreach (AuthenticationActionType item in Enum.GetValues(typeof(AuthenticationActionType)))
            {
                this.AvailableProviderAction.Add(new ChangeAuthenticationProviderTypeViewModel() { Action = item });
            }

            // set selected provider
            this.SelectedProviderAction = this.AvailableProviderAction.Single(item => item.Action == AuthenticationActionType.KeepCurrent);
        }

        /// <summary>
        /// KeepCurrent maps to the provider already configured, and every other action is mapped by
        /// EnumResolver. Example: with Internal configured, KeepCurrent yields Internal, so
        /// UpdateAuthProviderViewModel still builds an Internal editor.
        /// </summary>
        private AuthenticationProviderType ResolveNewProviderType(AuthenticationActionType action)
        {
            return action == AuthenticationActionType.KeepCurrent ? this.CurrentAuthProvider : 
                   EnumResolver.ResolveAuthenticationProvider(action);
        }

        /// <summary>
        /// Converts the values entered in the editor into the description object
        /// ConfigurationManager consumes. Each cast assumes AuthProviderViewModel was built by
        /// UpdateAuthProviderViewModel for the same _newProvider, which the SelectedProviderAction
        /// setter maintains.
        /// </summary>
        private AuthenticationProviderDescription BuildNewProviderDescription()
        {
            switch (this._newProvider)
            {
                case AuthenticationProviderType.NoSecurity:
                    return new NoSecurityProviderDescription();

                case AuthenticationProviderType.Internal:
                    var internalModel = (AuthenticationModeInternalViewModel)this.AuthProviderViewModel;
                    return new InternalProviderDescription(
                        internalModel.AdministratorLogin, 
                        internalModel.AdministratorPassword, 
                        internalModel.AdministratorLoginDisplayName);

                // WindowsLocal needs only the administrator login, so the base view model type is
                // enough and no cast is done.
                case AuthenticationProviderType.WindowsLocal:
                    return new WindowsLocalProviderDescription(this.AuthProviderViewModel.AdministratorLogin);

                case AuthenticationProviderType.WindowsDomain:
                    var windowsDomainModel = (AuthenticationModeWindowsDomainViewModel)this.AuthProviderViewModel;
                    return new WindowsDomainProviderDescription(
                        windowsDomainModel.GetAuthParameters(), 
                        windowsDomainModel.AdministratorLogin, 
                        windowsDomainModel.AdministratorDomain);

                case AuthenticationProviderType.ECM:
                    var ecmModel = (AuthenticationModeECMViewModel)this.AuthProviderViewModel;
                    return new AgilentECMProviderDescription(
                        ecmModel.GetAuthParameters(),
                        ecmModel.AdministratorLogin,
                        ecmModel.AdministratorDomain);

                // Any provider type without a case here ends up at this throw. OnSaveCommand's
                // catch reports the exception.
                default:
                    throw new NotSupportedException("provider type is not supported");
            }
        }

        #endregion

        #region Commands

        public RelayCommand<object> SaveCommand { get; private set; }

        public RelayCommand<object> NextCommand { get; private set; }

        public RelayCommand<object> PreviousCommand { get; private set; }

        public RelayCommand<object> BrowseCommand { get; private set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Step is set to Info first. _isWorkstation must be set before InitializeProviders,
        /// because the provider selection it performs calls PopulateAndSelectStorageActions, which
        /// reads it.
        /// </summary>
        public EditConfigurationWizardViewModel()
        {
            this.Title = UIElements.EditConfigurationTitle;
            this.Step = WizardSteps.Info;

            var config = new ConfigurationManager(ConnectionPool.GetConnection());
            this._systemType = config.GetServerSystemType();
            this._isWorkstation = this._systemType == ServerSystemType.Workstation;

            this.InitializeCommands();
            this.InitializeStorageInfo();
            this.InitializeProviders();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Save and Browse have no can-execute predicate; Next and Previous are gated by the
        /// current step.
        /// </summary>
        private void InitializeCommands()
        {
            this.NextCommand = new RelayCommand<object>(this.OnNextStep, this.CanNextStep);

            this.PreviousCommand = new RelayCommand<object>(this.OnPrevStep, this.CanPrevStep);

            this.SaveCommand = new RelayCommand<object>(this.OnSaveCommand);

            this.BrowseCommand = new RelayCommand<object>(this.OnBrowseCommand);

            this.CancelCommand = new RelayCommand<object>(this.OnCancelCommand);
        }

        /// <summary>
        /// Each call creates a new editor, so values typed for a previous choice are dropped.
        /// </summary>
        private void UpdateAuthProviderViewModel(AuthenticationProviderType newProvider)
        {
            switch (newProvider)
            {
                case AuthenticationProviderType.Internal:
                    this.AuthProviderViewModel = new AuthenticationModeInternalViewModel();
                    break;

                case AuthenticationProviderType.ECM:
                    this.AuthProviderViewModel = new AuthenticationModeECMViewModel();
                    break;

                case AuthenticationProviderType.WindowsDomain:
                    this.AuthProviderViewModel = new AuthenticationModeWindowsDomainViewModel();
                    break;

                case AuthenticationProviderType.WindowsLocal:
                    this.AuthProviderViewModel = new AuthenticationModeWindowsLocalViewModel();
                    break;

                default:
                    this.AuthProviderViewModel = null;
                    break;
            }

            if (this.AuthProviderViewModel != null)
            {
                // The flag passed to Initialize is true only when the chosen provider differs from
                // the configured one.
                this.AuthProviderViewModel.Initialize(newProvider != this.CurrentAuthProvider);
            }

            // Raised explicitly because the property's private auto-setter sends no notification.
            this.OnPropertyChanged("AuthProviderViewModel");
        }

        /// <summary>
        /// Validation runs only when leaving the AuthProvider and Storage pages. A failure shows
        /// the message and leaves Step unchanged.
        /// </summary>
        private void OnNextStep(object arg)
        {
            // step-specific validation
            switch (this.Step)
            {
                case WizardSteps.AuthProvider:
                    // auth provider validation may exist without any auth provider view model
                    if (this.AuthProviderViewModel != null)
                    {
                        // The editor's own errors are reported before the wizard-level check, and
                        // the early return keeps the user on this page.
                        this.Error = DataValidator.Validate(this.AuthProviderViewModel);
                        if (!string.IsNullOrEmpty(this.Error))
                        {
                            ServiceFactory.StandardDialogs.ShowInformationDialog(this.Error);
                            return;
                        }
                    }

                    // global validation
                    this.Error = DataValidator.Validate(this);
                    // On this page PropertiesToValidate is empty, since it yields NewStorage only
                    // while Step is Storage.
                    if (!string.IsNullOrEmpty(this.Error))
                    {
                        ServiceFactory.StandardDialogs.ShowInformationDialog(this.Error);
                        return;
                    }

                    break;

                case WizardSteps.Storage:
                    // global validation
                    this.Error = DataValidator.Validate(this);
                    if (!string.IsNullOrEmpty(this.Error))
                    {
                        ServiceFactory.StandardDialogs.ShowInformationDialog(this.Error);
                        return;
                    }

                    // verify path exists
                    UnifiedPath newRoot = this.GetNewStorageRoot();
                    // An empty path passes ValidateStorage without any repository check.
                    if (!this.ValidateStorage(newRoot))
                    {
                        return;
                    }

                    break;
            }

            // proceed to the next page
            this.Step = this.GetNextStep(this.Step);
        }

        private bool CanNextStep(object arg)
        {
            return this.CanGoNextStep(this.Step);
        }

        private void OnPrevStep(object arg)
        {
            this.Step = this.GetPreviousStep(this.Step);
        }

        /// <summary>
        /// Relies on Info being the first WizardSteps value.
        /// </summary>
        private bool CanPrevStep(object arg)
        {
            return this.Step > WizardSteps.Info;
        }

        /// <summary>
        /// The dialog type follows the selected storage action. It browses CurrentRepository, which
        /// is set only once the user has moved past the AuthProvider page.
        /// </summary>
        private void OnBrowseCommand(object arg)
        {
            var browser = new StorageConfigBrowser(EnumResolver.ResolveStorageType(this.SelectedStorageAction.Action), this.CurrentRepository);
            browser.Show();
            // Read after Show returns. A null folder, meaning nothing was confirmed, clears
            // NewStorage.Path to empty.
            this.NewStorage.Path = browser.SelectedFolder ?? string.Empty;
        }

        /// <summary>
        /// Closing with false reports a cancelled dialog; OnSaveCommand reuses this method to close
        /// after a successful change.
        /// </summary>
        private void OnCancelCommand(object arg)
        {
            this.Close(false);
        }

        /// <summary>
        /// Nothing is written unless the user confirms with OK.
        /// </summary>
        private void OnSaveCommand(object arg)
        {
            // confirmation dialog, options: OK / Cancel
            if (ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.Ok, Messages.SecurityConfigAboutToUpdate) != MessageBoxDialogResult.Ok)
            {
                return;
            }

            var config = new ConfigurationManager(ConnectionPool.GetConnection());
            try
            {
                // Any storage action other than KeepCurrent counts as a storage change. A provider
                // change also needs the target type to differ from the configured one, so an
                // action that resolves to the current provider counts as no provider change.
                bool storageActionRequired = this.SelectedStorageAction.Action != StorageActionType.KeepCurrent;
                bool authProviderActionRequired = this.SelectedProviderAction.Action != AuthenticationActionType.KeepCurrent && this.CurrentAuthProvider != this._newProvider;

                // apply action
                if (authProviderActionRequired)
                {
                    // verify new provider vm is not null
                    if (this.AuthProviderViewModel == null && this._newProvider != AuthenticationProviderType.NoSecurity)
                    {
                        throw new NullNotAllowedException("AuthProviderViewModel");
                    }

                    var newProviderDesc = this.BuildNewProviderDescription();

                    if (storageActionRequired)
                    {
                        // change auth-provider and storage
                        UnifiedPath newPath = this.GetNewStorageRoot();
                        // Provider and storage are handed to ConfigurationManager together in one
                        // ChangeConfiguration call.
                        config.ChangeConfiguration(newProviderDesc, newPath);
                    }
                    else
                    {
                        // change auth-provider only
                        config.ChangeAuthenticationProvider(newProviderDesc, false);
                    }
                }
                else if (storageActionRequired)
                {
                    // change storage only
                    var newStorageParams = new StorageParams(ConnectionPool.GetConnection().Storage.Params.ToString()) { StoragePath = this.NewStorage.Path };

                    // verify ECM <-> Non-ECM flag is the same. Used for validation. Config manager will not allow such change anyway.
                    if (newStorageParams.StorageType != this.NewStorage.StorageType)
                    {
                        // Compares the type parsed from the current connection's storage
                        // parameters with the type chosen in NewStorage. If they differ, the
                        // change is rejected before ConfigurationManager is called.
                        throw new WrongStorageTypeException();
                    }

                    // Only the path is replaced; all other parameters come from the current
                    // connection's storage parameter string.
                    config.ChangeStorage(newStorageParams);
                }

                // Published with a null payload. It also runs when neither change was required,
                // for example when the chosen provider action resolves to the current provider and
                // storage is kept.
                ServiceFactory.Events.GetEvent<AuthProviderSwitchingEvent>().Publish(null);

                this.OnCancelCommand(arg);
                ApplicationManager.RestartApplication();
            }
            catch (Exception exception)
            {
                // Any failure, including the guard exceptions above, is reported here, and the
                // dialog stays open.
                ErrorHandler.Handle(Messages.SystemConfigurationChangeFailed, exception);
            }
        }

        #endregion

        #region IValidationSource Members

        /// <summary>
        /// Yields NewStorage only on the Storage page and nothing on any other page.
        /// </summary>
        public IEnumerable<string> PropertiesToValidate
        {
            get
            {
                if (this.Step == WizardSteps.Storage)
                {
                    yield return "NewStorage";
                }
            }
        }

        /// <summary>
        /// Always null, so no property is reported as invalid through IDataErrorInfo.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return null; // returns null if data is valid, another wise, error string should be returned.
            }
        }

        /// <summary>
        /// Set by OnNextStep to the validator's message. An empty or null value means the last
        /// check passed.
        /// </summary>
        public string Error
        {
            get
            {
                return this._error;
            }

            private set
            {
                this.SetValue(ref this._error, value, "Error");
            }
        }

        #endregion

        #region Storage properties + vars

        /// <summary>
        /// Snapshot of the configured storage taken at construction; ApplyAction copies from it
        /// when KeepCurrent is chosen.
        /// </summary>
        public StorageConfigViewModel CurrentStorage { get; private set; }

        /// <summary>
        /// Set by GetNextStep when leaving the AuthProvider page. While it is null, ValidateStorage
        /// skips the existence check.
        /// </summary>
        public IRepository CurrentRepository { get; private set; }

        public StorageConfigViewModel NewStorage
        {
            get
            {
                return this._newStorage;
            }

            private set
            {
                this.SetValue(ref this._newStorage, value, "NewStorage");
            }
        }

        /// <summary>
        /// Refilled by PopulateAndSelectStorageActions on each provider change. Its entries depend
        /// on the target provider and on _isWorkstation.
        /// </summary>
        public ObservableCollection<ChangeStorageTypeViewModel> AvailableStorageActions { get; private set; }
       

        public ChangeStorageTypeViewModel SelectedStorageAction 
        {
            get
            {
                 return this._selectedStorageAction;
            }

            // Every assignment, including those made by PopulateAndSelectStorageActions, rewrites
            // NewStorage through ApplyAction. A null value only clears the selection.
            set
            {
                this._selectedStorageAction = value;

                if (this._selectedStorageAction != null)
                {
                    this.ApplyAction(this._selectedStorageAction.Action);
                }

                this.OnPropertyChanged("SelectedStorageAction");
            }
        }

        #endregion
        
        #region Storage fields + vars
        
        /// <summary>
        /// Each choice list starts with KeepCurrent at index 0. PopulateAndSelectStorageActions
        /// relies on index 1 being the list's single alternative.
        /// </summary>
        private static readonly StorageActionType[] WorkstationItems =
        {
            StorageActionType.KeepCurrent, 
            StorageActionType.Filesystem
        };

        private static readonly StorageActionType[] DistributedItems =
        {
            StorageActionType.KeepCurrent,
            StorageActionType.UNC
        };

        private static readonly StorageActionType[] EnterpriseItems =
        {
            StorageActionType.KeepCurrent,
            StorageActionType.ECM
        };
        #endregion

        #region Storage methods

        /// <summary>
        /// CurrentStorage and NewStorage are separate instances built from the same path, so edits
        /// to NewStorage leave CurrentStorage intact. The action list starts empty and is filled
        /// when InitializeProviders selects a provider action.
        /// </summary>
        private void InitializeStorageInfo()
        {
            var config = new ConfigurationManager(ConnectionPool.GetConnection());

            UnifiedPath currentStoragePath = config.GetStoragePath();

            this.CurrentStorage = new StorageConfigViewModel(currentStoragePath);
            this.NewStorage = new StorageConfigViewModel(currentStoragePath);

            this.AvailableStorageActions = new ObservableCollection<ChangeStorageTypeViewModel>();
        }

        /// <summary>
        /// Applies the requested action on the current state.
        /// </summary>
        /// <param name="action">The requested action.</param>
        private void ApplyAction(StorageActionType action)
        {
            // if the user changed their decision to mind, keep the data they had before the change action
            if (action == StorageActionType.KeepCurrent)
            {
                this.NewStorage.StorageType = this.CurrentStorage.StorageType;
                this.NewStorage.Path = this.CurrentStorage.Path;
                return;
            }

            // resolve storage type
            this.NewStorage.StorageType = EnumResolver.ResolveStorageType(action);

            // change doesn't immediately force path change, although the placholder will change
            this.NewStorage.Path = string.Empty;
        }

        /// <summary>
        /// Combines the edited type and path. It is used both for the existence check in OnNextStep
        /// and for ChangeConfiguration on save.
        /// </summary>
        private UnifiedPath GetNewStorageRoot()
        {
            return new UnifiedPath(this.NewStorage.StorageType, this.NewStorage.Path);
        }

        /// <summary>
        /// Populates the AvailableStorageActions collection based on the configured authentication provider
        /// </summary>
        /// <param name="authenticationProviderType">the configured authentication provider</param>
        private void PopulateAndSelectStorageActions(AuthenticationProviderType authenticationProviderType)
        {
            // resolve appropriate array based on system type and target authentication mode
            StorageActionType[] collectionToUse;
            // An ECM target always gets the ECM list; for any other target the system type
            // decides.
            if (authenticationProviderType == AuthenticationProviderType.ECM)
            {
                collectionToUse = EnterpriseItems;
            }
            else
            {
                collectionToUse = this._isWorkstation ? WorkstationItems : DistributedItems;
            }

            // update collection
            this.AvailableStorageActions.Clear();
            foreach (var item in collectionToUse)
            {
                this.AvailableStorageActions.Add(new ChangeStorageTypeViewModel() { Action = item });
            }

            // select storage action
            if (authenticationProviderType == AuthenticationProviderType.ECM && this.CurrentAuthProvider != authenticationProviderType)
            {
                // if non-ECM >> ECM, make ECM an option
                this.SelectedStorageAction = this.AvailableStorageActions.Single(item => item.Action == StorageActionType.ECM);
            }
            else
            {
                // keep current
                this.SelectedStorageAction = this.AvailableStorageActions.Single(item => item.Action == StorageActionType.KeepCurrent);
            }

            // ECM >> non-ECM ==> select new filesystem
            if (authenticationProviderType != AuthenticationProviderType.ECM && this.CurrentAuthProvider == AuthenticationProviderType.ECM)
            {
                // Index 1 is Filesystem on a workstation and UNC otherwise. Example: with ECM
                // configured and Internal chosen on a workstation, KeepCurrent is selected first
                // and then Filesystem, so NewStorage ends with the filesystem type and an empty
                // path.
                this.SelectedStorageAction = this.AvailableStorageActions[1]; // second item is the native filesystem
            }
        }

        /// <summary>
        /// An empty path returns true, so the wizard can reach Save with no path entered. A path is
        /// checked for existence only when a repository is known.
        /// </summary>
        private bool ValidateStorage(UnifiedPath newRoot)
        {
            if (string.IsNullOrEmpty(newRoot.AbsolutePath))
            {
                return true;
            }

            if (this.CurrentRepository != null && !this.CurrentRepository.DoesPathExist(newRoot))
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.PathDoesNotExist);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the repository that browsing and path checks use, based on the selected storage
        /// action.
        /// </summary>
        private IRepository ResolveRepository()
        {
            IRepository repository;

            switch (this.SelectedStorageAction.Action)
            {
                case StorageActionType.KeepCurrent:
                    repository = ConnectionPool.GetConnection().Storage.Repository;
                    break;

                case StorageActionType.Filesystem:
                    repository = new Agilent.CyvaVik.Storage.LocalFs.LocalFsRepository();
                    break;

                case StorageActionType.UNC:
                    repository = new Agilent.CyvaVik.Storage.NetworkShare.NetworkShareRepository();
                    break;

                case StorageActionType.ECM:
                    var model = this.AuthProviderViewModel as AuthenticationModeECMViewModel;
                    // The ECM auth editor supplies the repository only when the configured storage
                    // is not already ECM. The literal matches the id of SupportedStorageTypes.ECM.
                    // Otherwise the connected repository is reused.
                    if (model != null && this.CurrentStorage.StorageType.Id != "ECM")
                    {
                        repository = model.GetRepository();
                    }
                    else
                    {
                        repository = ConnectionPool.GetConnection().Storage.Repository;
                    }

                    break;

                default:
                    throw new NotSupportedException("storage type is not supported");
            }

            return repository;
        }

        #endregion

        #region Wizard logic properties + vars

        /// <summary>
        /// Change notification goes through SetValue; CanPrevStep and CanGoNextStep compare this
        /// value by enum order.
        /// </summary>
        public WizardSteps Step
        {
            get
            {
                return this._step;
            }

            set
            {
                this.SetValue(ref this._step, value, "Step");
            }
        }

        #endregion

        #region Wizard logic methods

        private WizardSteps GetNextStep(WizardSteps currentStep)
        {
            switch (currentStep)
            {
                case WizardSteps.Info:
                    var providerAction = this.SelectedProviderAction.Action;
                    if (providerAction == AuthenticationActionType.KeepCurrent || providerAction == AuthenticationActionType.NoSecurity)
                    {
                        return this.GetNextStep(WizardSteps.AuthProvider);
                    }
                    else
                    {
                        return WizardSteps.AuthProvider;
                    }

                case WizardSteps.AuthProvider:
                    var action = this.SelectedStorageAction.Action;
                    // Resolved here so it also runs when the provider page itself was skipped.
                    // Browse and ValidateStorage on the Storage page depend on it.
                    this.CurrentRepository = this.ResolveRepository();
                    if (action == StorageActionType.KeepCurrent)
                    {
                        return this.GetNextStep(WizardSteps.Storage);
                    }
                    else
                    {
                        return WizardSteps.Storage;
                    }

                case WizardSteps.Storage:
                    return WizardSteps.Save;

                // Save has no next step, and CanGoNextStep keeps Next disabled there.
                default:
                    throw new NotSupportedException("next step is not defined for " + currentStep);
            }
        }
        
        /// <summary>
        /// Mirrors GetNextStep: from Save or Storage, it skips again the pages the forward walk
        /// skipped, ending at Info at the latest.
        /// </summary>
        private WizardSteps GetPreviousStep(WizardSteps currentStep)
        {
            switch (currentStep)
            {
                case WizardSteps.Save:
                    var action = this.SelectedStorageAction.Action;
                    if (action == StorageActionType.KeepCurrent)
                    {
                        return this.GetPreviousStep(WizardSteps.Storage);
                    }
                    else
                    {
                        return WizardSteps.Storage;
                    }

                case WizardSteps.Storage:
                    var providerAction = this.SelectedProviderAction.Action;
                    if (providerAction == AuthenticationActionType.KeepCurrent || providerAction == AuthenticationActionType.NoSecurity)
                    {
                        return this.GetPreviousStep(WizardSteps.AuthProvider);
                    }
                    else
                    {
                        return WizardSteps.AuthProvider;
                    }
                                    
                case WizardSteps.AuthProvider:
                    return WizardSteps.Info;

                default:
                    throw new NotSupportedException("previous step is not defined for " + currentStep);
            }
        }

        /// <summary>
        /// On Info, at least one of the two actions must differ from KeepCurrent. On later pages
        /// Next stays enabled until Save.
        /// </summary>
        private bool CanGoNextStep(WizardSteps currentStep)
        {
            if (currentStep == WizardSteps.Info)
            {
                return this.SelectedProviderAction.Action != AuthenticationActionType.KeepCurrent || this.SelectedStorageAction.Action != StorageActionType.KeepCurrent;
            }
            else
            {
                return currentStep < WizardSteps.Save;
            }
        }

        #endregion

        /// <summary>
        /// Declaration order matters, because CanPrevStep and CanGoNextStep rely on Info &lt;
        /// AuthProvider &lt; Storage &lt; Save.
        /// </summary>
        public enum WizardSteps
        {
            Info,
            AuthProvider,
            Storage,
            Save
        }
    }
}
