/*
 * Runs the dialog that creates or edits one security role: its name, description, subsystem type,
 * ticked permissions, and the users and groups assigned to it. The constructor reads the
 * permission groups once. For an existing role it also copies the role's fields, builds a
 * permission tree for the role's type, loads assignments from that subsystem's root object, and
 * ticks the role's current permissions. On a new role, changing RoleType raises PropertyChanged,
 * and the handler rebuilds the tree. Saving validates through the indexer, writes the edits into
 * the Role, creates or updates it, publishes a matching event, and then rewrites the role's
 * assignments on the subsystem root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using System.Collections.ObjectModel;

using Agilent.CyvaVik.UI.Configuration.Services;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using Agilent.CyvaVik.Security;


namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles
{
    public class RoleDetailsViewModel : DialogContentViewModel, IValidationSource, IDataErrorInfo
    {
        /// <summary>
        /// Longest accepted Name in characters: a 50-character name passes and a 51-character name
        /// returns RoleNameIsTooLong from the indexer.
        /// </summary>
        private const int NameLenghtLimit = 50;
        /// <summary>
        /// Longest accepted Description; a null description is never checked against it.
        /// </summary>
        private const int DescriptionLenghtLimit = 512;

        /// <summary>
        /// True after the parameterless or null-role constructor and after Save As. It chooses
        /// Create or Update on save, whether RoleType may change, and which failure message is
        /// shown.
        /// </summary>
        private bool _isNew;
        private string _name;
        private string _description;
        private Subsystem _roleType;
        /// <summary>
        /// The model instance that save writes into. Save As replaces it with a fresh Role, so
        /// every later save creates another role instead of updating the first one.
        /// </summary>
        private Role _role;
        private BasicSecurityActor _selectedPrincipal;
        /// <summary>
        /// Filled once in the constructor and reused by every tree rebuild, so switching RoleType
        /// does not query the permission groups again.
        /// </summary>
        private readonly IEnumerable<PermissionGroup> _permissionGroupCache;

        public bool IsEdit { get { return !_isNew; } }

        /// <summary>
        /// Set to true only when the constructor starts a new role. Save As does not change it.
        /// </summary>
        public bool CanEditRoleType { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value, "Name"); }
        }

        public Subsystem RoleType
        {
            get { return _roleType; }
            // Assigning the same value does nothing, even on an existing role. A different value
            // on an existing role throws UiException. On a new role the PropertyChanged raised
            // here rebuilds the permission tree and discards any ticks.
            set
            {
                if (_roleType != value)
                {
                    if (!_isNew) throw new UiException("Role type can be changed only by creation");

                    _roleType = value;
                    OnPropertyChanged("RoleType");
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set { SetValue(ref _description, value, "Description"); }
        }

        public BasicSecurityActor SelectedPrincipal 
        {
            get { return _selectedPrincipal; }
            set { SetValue(ref _selectedPrincipal, value, "SelectedPrincipal"); }
        }
        public ObservableCollection<BasicSecurityActor> AssignedUsersAndGroups { get; private set; }
        public ObservableCollection<PermissionTreeElement> RolePermissions { get; private set; }
        public RelayCommand<object> AddAssignmentCommand { get; private set; }
        public RelayCommand<object> RemoveAssignmentCommand { get; private set; }
        public RelayCommand<object> SaveCommand { get; private set; }
        public RelayCommand<object> SaveAsCommand { get; private set; }

        /// <summary>
        /// Starts a new role and then sets Project. If that differs from the field's current value,
        /// the setter raises PropertyChanged and the handler builds the tree; the null branch of
        /// the other constructor does not build the tree itself.
        /// </summary>
        public RoleDetailsViewModel()
            : this(null)
        {
            RoleType = Subsystem.Project;
        }

        public RoleDetailsViewModel(Role role)
        {
            RolePermissions = new ObservableCollection<PermissionTreeElement>();
            AssignedUsersAndGroups = new ObservableCollection<BasicSecurityActor>();
            // Disposes the tree elements when the dialog closes, because ReloadPermissionsTree
            // only disposes them when it rebuilds.
            Closed += delegate { RolePermissionsClear(); };
            // This is subscribed before InitializeModel runs. That is harmless, because
            // InitializeModel writes the fields directly and raises no change events.
            PropertyChanged += RoleDetailsViewModelPropertyChanged;
            _permissionGroupCache = ConnectionPool.GetConnection().Security.GetPermissionGroups();
            InitializeCommands();

            if (role == null)
            {
                _isNew = true;
                _role = new Role();
                Title = UIElements.NewRoleTitle;
                CanEditRoleType = true;
                return;
            }

            _isNew = false;
            _role = role;
            Title = UIElements.EditRoleTitle;
            // InitializeModel sets _roleType directly. The RoleType setter would throw here,
            // because _isNew is already false.
            InitializeModel(role);
            CanEditRoleType = false;
        }

        private void RoleDetailsViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RoleType") ReloadPermissionsTree();
        }

        /// <summary>
        /// The order matters: the tree must exist before SelectRolePermissions can tick leaves in
        /// it, and the assignments depend on _roleType being set first.
        /// </summary>
        private void InitializeModel(Role role)
        {
            _name = role.Name;
            _description = role.Description;
            _roleType = role.Type;
            ReloadPermissionsTree();
            LoadAssignedUsersAndGroups();
            SelectRolePermissions();
        }

        /// <summary>
        /// Each root is disposed before the collection is emptied, so discarded elements are not
        /// left undisposed.
        /// </summary>
        private void RolePermissionsClear()
        {
            foreach (var permGroup in RolePermissions) permGroup.Dispose();
            RolePermissions.Clear();
        }

        /// <summary>
        /// Builds a two-level tree: one root per cached group that has at least one permission of
        /// the current type, with a child only for each matching permission. For example, a group
        /// holding Project, Instrument and Project permissions gives a Project role one root with
        /// two children. Any exception is passed to ErrorHandler and leaves the tree partly built.
        /// </summary>
        private void ReloadPermissionsTree()
        {
            RolePermissionsClear();

            try
            {
                foreach (var permInfo in _permissionGroupCache)
                {
                    if (permInfo.Permissions.Any(p => p.Type == _roleType))
                    {
                        PermissionTreeElement root = new PermissionTreeElement();
                        root.Initialize(permInfo);
                        RolePermissions.Add(root);

                        foreach (var permission in permInfo.Permissions.Where(p => p.Type == _roleType))
                        {
                            PermissionTreeElement child = new PermissionTreeElement();
                            child.Initialize(permission, root);
                            root.Permissions.Add(child);
                        }

                        root.Invalidate();
                    }
                }
            }
            catch (Exception exp)
            {
                ErrorHandler.Handle(Errors.FailedToReadPermissionsList, exp);
            }
        }

        /// <summary>
        /// Ticks the child whose Id equals each permission key of the role, in every root.
        /// SingleOrDefault throws if one root holds two children with the same Id. A key that
        /// matches nothing in the current tree stays unticked, and save rebuilds the permissions
        /// from ticked children, so such a key is dropped on the next save.
        /// </summary>
        private void SelectRolePermissions()
        {
            foreach (var permission in _role.Permissions)
            {
                foreach (var root in RolePermissions)
                {
                    var child = root.Permissions.SingleOrDefault(item => item.Id == permission.Key);
                    if (child != null) child.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Picks the root object by role type: Administrative reads the site root, Instrument reads
        /// the instrument root location, and Project reads the project root group. Any other type
        /// loads nothing.
        /// </summary>
        private void LoadAssignedUsersAndGroups()
        {
            Connection conn = ConnectionPool.GetConnection();

            switch (_roleType)
            {
                case Subsystem.Administrative:
                    Site site = conn.ReadRoot();
                    LoadAssignments(site.RoleAssignments);
                    break;
                case Subsystem.Instrument:
                    RootLocation rootLocation = conn.Instruments.ReadRoot();
                    LoadAssignments(rootLocation.RoleAssignments);
                    break;
                case Subsystem.Project:
                    RootProjectGroup projectGroup = conn.Projects.ReadRoot();
                    LoadAssignments(projectGroup.RoleAssignments);
                    break;
            }
        }

        private void LoadAssignments(IEnumerable<RoleAssignment> source)
        {
            // Roles are matched with Role.IdComparer, so a different Role instance with the same
            // id counts as the same role. Members are listed in name order.
            foreach (var assignment in source.Where(item => item.Roles.Contains(_role, Role.IdComparer)).OrderBy(item => item.Member.Name))
            {
                AddPrincipalToUsersAndGroups(assignment.Member);
            }
        }

        /// <summary>
        /// A Group or a User gets its matching wrapper. Any other principal type is skipped without
        /// a message.
        /// </summary>
        private void AddPrincipalToUsersAndGroups(IPrincipal member)
        {
            if (member is Group)
            {
                AssignedUsersAndGroups.Add(new GroupSimpleViewModel((Group)member));
                return;
            }
            if (member is User)
            {
                AssignedUsersAndGroups.Add(new UserSimpleViewModel((User)member));
            }
        }

        /// <summary>
        /// Only RemoveAssignmentCommand has a can-execute check. The other three commands are
        /// always enabled.
        /// </summary>
        private void InitializeCommands()
        {
            SaveCommand = new RelayCommand<object>(OnSaveCommand);
            SaveAsCommand = new RelayCommand<object>(OnSaveAsCommand);
            AddAssignmentCommand = new RelayCommand<object>(OnAddAssignmentCommand);
            RemoveAssignmentCommand = new RelayCommand<object>(OnRemoveAssignmentCommand, CanRemoveAssignmentCommand);
        }

        /// <summary>
        /// Opens a modal search over users and groups and replaces its SaveCommand, so confirming
        /// the search runs OnUserOrGroupSelected. Only a LayoutException is caught here.
        /// </summary>
        private void OnAddAssignmentCommand(object arg)
        {
            try
            {
                InternalSearchStrategy searchStrategy = new InternalSearchStrategy();
                UserMultiSearchViewModel viewModel = new UserMultiSearchViewModel(searchStrategy, SearchOptionsEnum.UsersAndGroups)
                {
                    SaveCommand = new RelayCommand<UserMultiSearchViewModel>(OnUserOrGroupSelected, CanOnUserOrGroupSelected)
                };

                ServiceFactory.UserDialogs.ShowModalWindow(viewModel);
            }
            catch (LayoutException le)
            {
                ErrorHandler.Handle(Errors.FailedToShowSearchDialog, le);
            }
        }

        /// <summary>
        /// Adds each selected principal to the local list only. Nothing reaches the server until
        /// save. The finally block closes the search dialog with true even if adding throws.
        /// </summary>
        private void OnUserOrGroupSelected(UserMultiSearchViewModel model)
        {
            try
            {
                var users = model.SelectedItems;
                foreach (var user in users)
                {
                    IPrincipal selectedPrincipal= user.Principal;
                    // Null principals are skipped. Principals that are already listed are skipped
                    // by PrincipalId, so picking the same group twice leaves one entry.
                    if (selectedPrincipal != null && !AssignedUsersAndGroups.Any(item => item.Principal.PrincipalId == selectedPrincipal.PrincipalId))
                    {
                        AddPrincipalToUsersAndGroups(selectedPrincipal);
                    }
                }
            }
            finally
            {
                model.Close(true);
            }
        }

        /// <summary>
        /// Keeps the search dialog's confirm button disabled until at least one item is selected.
        /// </summary>
        private static bool CanOnUserOrGroupSelected(UserMultiSearchViewModel model)
        {
            return model != null && model.SelectedItems.Any();
        }

        private bool CanRemoveAssignmentCommand(object arg)
        {
            return SelectedPrincipal != null;
        }

        /// <summary>
        /// Removes the principal from the local list after a Yes answer. The server-side assignment
        /// is rewritten only when the role is saved.
        /// </summary>
        private void OnRemoveAssignmentCommand(object arg)
        {
            if (SelectedPrincipal == null) return;

            // confirm assignment deletion
            if (ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.YesNo, Messages.GenericDeleteConfirmation, SelectedPrincipal.Title) != MessageBoxDialogResult.Yes) return;

            // The match uses PrincipalId rather than reference, because SelectedPrincipal may be a
            // different wrapper object for the same principal.
            var assigned = AssignedUsersAndGroups.Single(item => item.Principal.PrincipalId == SelectedPrincipal.Principal.PrincipalId);
            AssignedUsersAndGroups.Remove(assigned);
        }

        /// <summary>
        /// Any validation message is stored in Error, shown, and stops the save before anything is
        /// changed. The dialog closes only when every step succeeds; any failure is reported and
        /// leaves it open.
        /// </summary>
        private void OnSaveCommand(object arg)
        {
            try
            {
                // perform data validation
                Error = DataValidator.Validate(this);
                if (!string.IsNullOrEmpty(Error))
                {
                    ServiceFactory.StandardDialogs.ShowInformationDialog(Error);
                    return;
                }

                // update target instance
                _role.Name = Name;
                _role.Description = Description;
                // An existing role never has its type rewritten, which matches the RoleType
                // setter's rule.
                if (_isNew) _role.Type = RoleType;
                // Permissions are cleared and then refilled from the ticked children only, so
                // unticking a leaf removes that permission.
                _role.Permissions.Clear();

                // update permissions
                foreach (var root in RolePermissions)
                {
                    foreach (var child in root.Permissions.Where(item => item.IsSelected == true))
                    {
                        _role.Permissions.Add(child.OriginalPermission);
                    }
                }

                // Create takes a connection explicitly, while Update is called on the role itself.
                // Each path publishes its own event, to which the roles list listens.
                if (_isNew)
                {
                    _role.Create(ConnectionPool.GetConnection());

                    // raise event informing about RoleCreation
                    var roleCreatedEvent = ServiceFactory.Events.GetEvent<RoleCreatedEvent>();
                    roleCreatedEvent.Publish(_role);
                }
                else
                {
                    _role.Update();

                    // raise event informing about RoleUpdate
                    var roleUpdatedEvent = ServiceFactory.Events.GetEvent<RoleUpdatedEvent>();
                    roleUpdatedEvent.Publish(_role);
                }
                // Runs only after create or update has returned without throwing.
                UpdateAssignments();
                
                Close(true);
            }
            catch (RoleAlreadyExistsException)
            {
                // A duplicate name gets its own message, which includes the attempted name.
                ErrorHandler.Handle(
                    string.Format(Errors.FailedToCreateRoleNameAlreadyExists, _role.Name),
                    Errors.FailedToCreateRoleNameAlreadyExistsDetails);
            }
            catch (Exception exp)
            {
                // The message depends on whether the role was being created or updated.
                string message = _isNew ? Errors.FailedToCreateNewRole : Errors.FailedToUpdateRole;
                ErrorHandler.Handle(message, exp);
            }
        }

        /// <summary>
        /// If the name dialog is cancelled, the method returns and nothing changes. Otherwise the
        /// current type, description, ticks and assignments are saved as a new role under the
        /// entered name. The old role reference is dropped even if this save fails.
        /// </summary>
        private void OnSaveAsCommand(object arg)
        {
            RoleSaveAsDialogViewModel vm = new RoleSaveAsDialogViewModel();
            if (!ServiceFactory.UserDialogs.ShowModalWindow(vm))
                return;
            _role = new Role();
            _isNew = true;
            Name = vm.RoleName;
            OnSaveCommand(arg);
        }

        /// <summary>
        /// Removes every assignment that currently holds this role, then adds one per listed
        /// principal, then saves the collection. The list on screen therefore becomes the full set
        /// of assignments for this role on that root.
        /// </summary>
        private void UpdateAssignment(RoleAssignmentCollection target)
        {
            foreach (var assignment in target.Where(item => item.Roles.Contains(_role)))
            {
                target.Remove(new RoleAssignment(assignment.Member, _role));
            }

            foreach (var item in AssignedUsersAndGroups)
            {
                target.Add(new RoleAssignment(item.Principal, _role));
            }

            target.Save();
        }

        /// <summary>
        /// Uses the same type-to-root mapping as LoadAssignedUsersAndGroups, so assignments are
        /// written back where they were read from.
        /// </summary>
        private void UpdateAssignments()
        {
            Connection conn = ConnectionPool.GetConnection();
            switch (_roleType)
            {
                case Subsystem.Administrative:
                    Site site = conn.ReadRoot() ;
                    UpdateAssignment(site.RoleAssignments);
                    break;
                case Subsystem.Instrument:
                    RootLocation rootLocation = conn.Instruments.ReadRoot();
                    UpdateAssignment(rootLocation.RoleAssignments);
                    break;
                case Subsystem.Project:
                    RootProjectGroup projectGroup = conn.Projects.ReadRoot();
                    UpdateAssignment(projectGroup.RoleAssignments);
                    break;
            }
        }

        #region IValidationSource implementation

        /// <summary>
        /// The property names that DataValidator checks, and that the indexer handles.
        /// </summary>
        public IEnumerable<string> PropertiesToValidate
        {
            get
            {
                return new List<string>
                {
                    "Name",
                    "Description"
                };
            }
        }

        /// <summary>
        /// Returns null when the value is valid. For example, an empty Name gives
        /// RoleNameShouldNotBeEmpty, a 60-character Name gives RoleNameIsTooLong, and any other
        /// column name gives null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name":
                        if (string.IsNullOrEmpty(Name)) return ValidationMessages.RoleNameShouldNotBeEmpty;
                        if (Name.Length > NameLenghtLimit) return ValidationMessages.RoleNameIsTooLong;
                        break;

                    case "Description":
                        if (Description != null && Description.Length > DescriptionLenghtLimit)
                            return ValidationMessages.RoleDescriptionIsTooLong;
                        break;
                }
                return null;
            }
        }
        #endregion

        #region IDataErrorInfo implementation
        private string _error;
        /// <summary>
        /// Holds the result of the last validation in OnSaveCommand. Only that method sets it.
        /// </summary>
        public string  Error
        {
            get { return _error; }
            private set { SetValue(ref _error, value, "Error"); }
        }
        #endregion
    }
}
