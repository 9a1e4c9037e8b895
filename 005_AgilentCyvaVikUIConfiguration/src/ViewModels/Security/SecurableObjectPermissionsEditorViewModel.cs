/*
 * Edits the role assignments of one securable object. The object is wrapped in a
 * SecurableObjectProxy, and its assignments are copied into a working set that pairs each
 * principal with an editable role collection; the principals in that set are mirrored into
 * UsersAndGroups for display. Adding and removing principals or roles changes only this working
 * copy. Toggling inheritance acts on the proxy at once and then reloads the set. TrySaveChanges
 * writes the working copy back to the proxy, runs checks that can cancel the save, and calls
 * Update only on a Yes outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Security;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
/// <summary>
/// Each instance edits one object; the selected principal decides which role list Roles and
/// FilteredRoles expose.
/// </summary>
public class SecurableObjectPermissionsEditorViewModel : BaseViewModel
{
    #region Members

    private readonly SecurableObjectProxy _securableObjectProxy;

    /// <summary>
    /// Working copy holding one container per principal; lookups use SingleOrDefault by
    /// PrincipalId, which throws if two containers share an id.
    /// </summary>
    private readonly ItemsWatchCollection<ItemCollectionContainer<BasicSecurityActor, Role>> _permissionsSet;

    private BasicSecurityActor _selectedUserOrGroup;
    private Role _selectedRole;
    /// <summary>
    /// Filled on first read of RoleEverythingId and reused afterwards.
    /// </summary>
    private int? _roleEverythingId;
    /// <summary>
    /// Written directly by InitializeInheritanceMode without notification; later changes go through
    /// the InheritanceMode setter.
    /// </summary>
    private InheritanceModeEnum _inheritanceMode;

    #endregion
    #region Commands

    public RelayCommand<object> AddUserOrGroupCommand { get; private set; }
    public RelayCommand<IPrincipal> RemoveUserOrGroupCommand { get; private set; }

    public RelayCommand<Role> AddRoleCommand { get; private set; }
    public RelayCommand<Role> RemoveRoleCommand { get; private set; }

    public RelayCommand<bool> InheritanceCheckedCommand { get; private set; }

    #endregion

    public InheritanceModeEnum InheritanceMode
    {
        get { return _inheritanceMode; }
        // PermissionsInheritance is raised too because its text is derived from the mode.
        set { SetValue(ref _inheritanceMode, value, "InheritanceMode", "PermissionsInheritance"); }
    }

    /// <summary>
    /// No parent gives RootElementPermissions; a parent plus unique assignments gives
    /// BrokenInheritance; a parent without them gives InheritedPermissions.
    /// </summary>
    private void InitializeInheritanceMode(SecurableObjectProxy securableObject)
    {
        if (!securableObject.HasParent)
        {
            _inheritanceMode = InheritanceModeEnum.RootElementPermissions;
            return;
        }

        _inheritanceMode = securableObject.HasUniqueRoleAssignments
            ? InheritanceModeEnum.BrokenInheritance
            : InheritanceModeEnum.InheritedPermissions;
    }

    public bool HeaderVisibility
    {
        get { return InheritanceMode != InheritanceModeEnum.RootElementPermissions; }
    }

    public string PermissionsInheritance
    {
        get { return IsPermissionsInheritance ? UIElements.PermissionsInheritanceOn : UIElements.PermissionsInheritanceOff; }
    }

    public bool IsPermissionsInheritance
    {
        get { return InheritanceMode == InheritanceModeEnum.InheritedPermissions; }
    }

    public BasicSecurityActor SelectedUserOrGroup
    {
        get { return _selectedUserOrGroup; }
        set
        {
            // Skips notifications when the same reference is set again; Roles and FilteredRoles
            // are raised because both are looked up from the selected principal.
            if (value == _selectedUserOrGroup)
                return;

            _selectedUserOrGroup = value;

            OnPropertyChanged("SelectedUserOrGroup");
            OnPropertyChanged("Roles");
            OnPropertyChanged("FilteredRoles");
        }
    }

    public ObservableCollection<BasicSecurityActor> UsersAndGroups { get; private set; }

    public ObservableCollection<Role> Roles
    {
        get
        {
            if (SelectedUserOrGroup == null)
                return null;

            // Matches by PrincipalId rather than by reference, because OnUserOrGroupSelected may
            // select an actor object different from the one stored in the container.
            var set = _permissionsSet.SingleOrDefault(i => i.Item.Principal.PrincipalId == SelectedUserOrGroup.Principal.PrincipalId);

            // Returns the live collection, so Add and Remove on Roles edit the working copy
            // directly.
            return set == null ? null : set.Collection;
        }
    }

    public ObservableCollection<Role> FilteredRoles
    {
        get
        {
            if (SelectedUserOrGroup == null)
                return null;

            // Take a set of roles for selected user/group
            var set = _permissionsSet.SingleOrDefault(i => i.Item.Principal.PrincipalId == SelectedUserOrGroup.Principal.PrincipalId);

            if (set == null)
                return null;

            // Filter these roles
            return new ObservableCollection<Role>(set.Collection.Where(r => _securableObjectProxy.Subsystems.Contains(r.Type)));
        }
    }

    public Role SelectedRole
    {
        get { return _selectedRole; }
        set
        {
            if (value == _selectedRole)
                return;

            _selectedRole = value;

            OnPropertyChanged("SelectedRole");
        }
    }

    private int RoleEverythingId
    {
        get
        {
            // The first access opens a connection to read the id; later reads use the cached
            // value.
            if (!_roleEverythingId.HasValue)
            {
                var connection = ConnectionPool.GetConnection();
                _roleEverythingId = connection.Security.Everything.Id;
            }

            return _roleEverythingId.Value;
        }
    }

    /// <summary>
    /// The order matters: the mode is set before the commands, and the set is loaded before
    /// UsersAndGroups subscribes to its changes.
    /// </summary>
    public SecurableObjectPermissionsEditorViewModel(ISecureEntity securableObject, Subsystem[] subsystems)
    {
        _permissionsSet = new ItemsWatchCollection<ItemCollectionContainer<BasicSecurityActor, Role>>();

        _securableObjectProxy = new SecurableObjectProxy(securableObject, subsystems);

        InitializeInheritanceMode(_securableObjectProxy);
        InitializeCommands();
        InitializePermissionSet();
        InitializeUsersAndGroups();
    }

    #region Permission set management

    private void InitializeUsersAndGroups()
    {
        UsersAndGroups = new ObservableCollection<BasicSecurityActor>();

        // The set was filled before the handler below was attached, so its principals are copied
        // here once.
        SynchronyzePermissionsSet();

        _permissionsSet.CollectionChanged += PermissionsSetCollectionChanged;

        // Selects the first principal so a role list is shown; with no principals, nothing is
        // selected and Roles stays null.
        if (UsersAndGroups.Count > 0)
        {
            SelectedUserOrGroup = UsersAndGroups[0];
        }
    }

    private void SynchronyzePermissionsSet()
    {
        UsersAndGroups.Clear();

        foreach (var item in _permissionsSet)
        {
            UsersAndGroups.Add(item.Item);
        }
    }

    private void PermissionsSetCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            // A Reset only empties the mirror list; it is refilled by later Add notifications.
            case NotifyCollectionChangedAction.Reset:
                UsersAndGroups.Clear();
                break;

            case NotifyCollectionChangedAction.Add:
                foreach (ItemCollectionContainer<BasicSecurityActor, Role> item in e.NewItems)
                {
                    UsersAndGroups.Add(item.Item);
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (ItemCollectionContainer<BasicSecurityActor, Role> item in e.OldItems)
                {
                    // Removes the same actor instance that the Add branch placed in the mirror
                    // list.
                    UsersAndGroups.Remove(item.Item);
                }
                break;

            // Replace and Move leave the mirror list unchanged.
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                break;

        }
    }

    private void InitializePermissionSet()
    {
        ReloadPermissionSet(_securableObjectProxy.RoleAssignments);
    }

    #endregion

    private void InitializeCommands()
    {
        AddUserOrGroupCommand = new RelayCommand<object>(ExecuteAddUserCommand);
        RemoveUserOrGroupCommand = new RelayCommand<IPrincipal>(ExecuteRemoveUserOrGroupCommand, CanRemoveUserOrGroup);

        AddRoleCommand = new RelayCommand<Role>(ExecuteAddRoleCommand, CanAddRoleCommand);
        RemoveRoleCommand = new RelayCommand<Role>(ExecuteRemoveRoleCommand, CanRemoveRoleCommand);

        InheritanceCheckedCommand = new RelayCommand<bool>(ExecuteInheritanceCheckedCommand);
    }

    #region Inheritance

    private void ExecuteInheritanceCheckedCommand(bool arg)
    {
        // CanInheritanceCheckedCommand performs the switch itself, so the mode changes only after
        // the proxy has been reset or broken successfully.
        if (!CanInheritanceCheckedCommand(arg))
            return;

        InheritanceMode = arg ? InheritanceModeEnum.InheritedPermissions : InheritanceModeEnum.BrokenInheritance;
    }

    private bool CanInheritanceCheckedCommand(bool arg)
    {
        // A root object has no parent to inherit from, so an error is shown and the mode stays as
        // it is.
        if (InheritanceMode == InheritanceModeEnum.RootElementPermissions)
        {
            ErrorHandler.Handle(Errors.PermissionInheritanceModeSwitchFailedForRoot, Errors.PermissionInheritanceModeSwitchFailedForRootDetails);
            return false;
        }

        try
        {
            // Checking the box resets inheritance on the proxy immediately, not at save time.
            if (arg)
            {
                // Reset SecuredObject permission to inherit from an Parent secured object
                _securableObjectProxy.ResetRoleInheritance();
            }
            else
            {
                // Break inheritance from the parent restriction set
                var result = ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.YesNoCancel,
                    Messages.BreakPermissionInheritenceMessage);

                // Cancel aborts the switch with the proxy untouched; Yes or No is passed to
                // BreakRoleInheritance as true or false.
                if (result == MessageBoxDialogResult.Cancel)
                    return false;

                _securableObjectProxy.BreakRoleInheritance(result == MessageBoxDialogResult.Yes);
            }

            // Reloading replaces the working copy, which discards any unsaved principal and role
            // edits.
            ReloadPermissionSet(_securableObjectProxy.RoleAssignments);
        }
        catch (Exception exception)
        {
            // Any failure is reported with the root error code, and false leaves the mode
            // unchanged.
            ErrorHandler.Handle(Errors.PermissionInheritanceModeSwitchFailedForRoot, exception);
            return false;
        }

        return true;
    }

    #endregion

    #region Role management

    private bool CanAddRoleCommand(object arg)
    {
        // Roles can be added only while the proxy reports unique role assignments and a principal
        // is selected.
        return SelectedUserOrGroup != null && _securableObjectProxy.HasUniqueRoleAssignments;
    }

    private bool CanRemoveRoleCommand(Role role)
    {
        if (SelectedRole == null || !_securableObjectProxy.HasUniqueRoleAssignments)
            return false;

        // On a root location or root project group, the role whose Id equals RoleEverythingId
        // cannot be removed; on any other object, every role can be removed.
        return (!_securableObjectProxy.IsRootLocation && !_securableObjectProxy.IsRootProjectGroup) || role.Id != RoleEverythingId;
    }

    private bool CanRemoveUserOrGroup(object arg)
    {
        return SelectedUserOrGroup != null && _securableObjectProxy.HasUniqueRoleAssignments;
    }

    private void ExecuteRemoveRoleCommand(Role role)
    {
        // Removes from the live working copy; FilteredRoles is raised because it is only a
        // snapshot.
        if (Roles.Contains(role))
        {
            Roles.Remove(role);
            OnPropertyChanged("FilteredRoles");
        }
    }

    private void ExecuteAddRoleCommand(Role obj)
    {
        try
        {
            // For a root location or root project group, Subsystem.None is left out of the role
            // types offered; for other objects, all the proxy's subsystems are offered.
            var filteredRoles = _securableObjectProxy.IsRootLocation || _securableObjectProxy.IsRootProjectGroup
                ? _securableObjectProxy.Subsystems.Except(new[] { Subsystem.None })
                : _securableObjectProxy.Subsystems;
            
            // Load roles from database
            var model = new RoleSelectionListViewModel(filteredRoles) { OkCommand = new RelayCommand<RoleSelectionListViewModel>(OnRolesAdded) };

            ServiceFactory.UserDialogs.ShowModalWindow(model);
        }
        catch (Exception exception)
        {
            ErrorHandler.Handle(Errors.FailedToLoadRolesList, exception);
        }
    }

    private void OnRolesAdded(RoleSelectionListViewModel model)
    {
        // Only roles ticked in the dialog are taken; a role whose Id is already assigned is
        // skipped according to IdComparer.
        var selectedRoles = model.Roles.Where(role => role.IsSelected);

        foreach (var selectedRole in selectedRoles)
        {
            if (!Roles.Contains(selectedRole.OriginalRole, Role.IdComparer))
            {
                Roles.Add(selectedRole.OriginalRole);
            }
        }

        model.Close(true);

        OnPropertyChanged("FilteredRoles");
    }

    #endregion

    #region User/Group management

    private void ExecuteRemoveUserOrGroupCommand(IPrincipal obj)
    {
        // Acts on the current selection and ignores the command argument; removing the container
        // triggers the handler, which drops the principal from UsersAndGroups.
        var member = SelectedUserOrGroup;

        var container =
            _permissionsSet.SingleOrDefault(
                item => item.Item.Principal.PrincipalId == member.Principal.PrincipalId);

        if (container != null)
        {
            _permissionsSet.Remove(container);
        }
    }

    private void ExecuteAddUserCommand(object obj)
    {
        var strategy = new InternalSearchStrategy();
        // The search covers users and groups; Save is enabled only when at least one item is
        // selected.
        var model = new UserMultiSearchViewModel(strategy, SearchOptionsEnum.UsersAndGroups) { SaveCommand = new RelayCommand<UserMultiSearchViewModel>(OnUserOrGroupSelected, CanOnUserOrGroupSelected) };

        ServiceFactory.UserDialogs.ShowModalWindow(model);
    }

    private void OnUserOrGroupSelected(UserMultiSearchViewModel model)
    {
        var items = model.SelectedItems;

        foreach (var item in items)
        {
            if (item.Principal != null)
            {
                var original = item.Principal;

                // A principal counts as already present only if both its Name and its PrincipalId
                // match; a new principal starts with an empty role collection.
                if (!_permissionsSet.Any(
                        existing => existing.Item.Name == original.Name && existing.Item.Principal.PrincipalId == original.PrincipalId))
                {
                    _permissionsSet.Add(new ItemCollectionContainer<BasicSecurityActor, Role>(item,
                        new ItemsWatchCollection<Role>()));
                }

                // Selection is set for each item, so the last one processed ends up selected even
                // if it was already present; Roles still finds its container by PrincipalId.
                SelectedUserOrGroup = item;
            }
        }

        model.Close(false);
    }

    private static bool CanOnUserOrGroupSelected(UserMultiSearchViewModel model)
    {
        return model != null && model.SelectedItems.Any();
    }

    #endregion

    #region Property management

    /// <summary>
    /// Returns Cancel when a check fails; otherwise it returns the validation answer. For example,
    /// answering No to the InaccessibleChild prompt returns No without Update, but the proxy's
    /// assignments have already been rewritten in memory.
    /// </summary>
    public MessageBoxDialogResult TrySaveChanges()
    {
        // Root and broken modes replace the proxy's assignments with the working copy; inherited
        // mode resets inheritance instead.
        switch (_inheritanceMode)
        {
            case InheritanceModeEnum.RootElementPermissions:
            case InheritanceModeEnum.BrokenInheritance:
                BreakAndUpdatePermissionSet();
                break;

            case InheritanceModeEnum.InheritedPermissions:
                InheritPermissionSet();
                break;
        }

        // An object left with no assignments at all is rejected.
        if (_securableObjectProxy.RoleAssignments.Count == 0)
        {
            ServiceFactory.StandardDialogs.ShowWarningDialog(Messages.ObjectHasNoPermissions);
            return MessageBoxDialogResult.Cancel;
        }

        // Secured object must have some roles assigned, check it!
        var sb = new StringBuilder();
        
        // Every principal with zero roles is listed by name; two such principals named A and B
        // produce the text "A, B".
        var emptyRoles =
            _securableObjectProxy.RoleAssignments.Where(
                assignment => assignment.Roles.Count == 0);
        
        foreach (var emptyRole in emptyRoles)
        {
            if (sb.Length > 0)
                sb.Append(", ");
            sb.Append(emptyRole.Member.Name);
        }

        if (sb.Length > 0)
        {
            ServiceFactory.StandardDialogs.ShowWarningDialog(Messages.NoAssignedRoles, sb.ToString());
            return MessageBoxDialogResult.Cancel;
        }

        // Prevent potential admin mistake: Remove Administration.ManageSecurity permission for itself!
        if(!PermissionChecker.CheckRootAccess(WellKnownPermissions.Administration.ManageSecurity))
        {
            var connection = ConnectionPool.GetConnection();
            var signedUser = connection.Security.GetMappedUserById(connection.CurrentUser.UserId);

            var signedUserPrincipals = signedUser.GetUserPrincipalIds();

            var requiredPermission = _securableObjectProxy.GetAccessControlPermissioin();

            var signedUserPermissions =
                _securableObjectProxy.RoleAssignments.Where(a => signedUserPrincipals.Contains(a.Member.PrincipalId))
                    .SelectMany(
                        a => a.Roles,
                        (a, r) => new { a, r })
                    .SelectMany(a => a.r.Permissions, (a, p) => p);
            
            var admin = signedUserPermissions.Contains(requiredPermission, Permission.KeyComparer);

            if (!admin)
            {
                ServiceFactory.StandardDialogs.ShowWarningDialog(Messages.CannotRemovePermissionsForYourself);
                return MessageBoxDialogResult.Cancel;
            }
        }
        
        // Defaults to Yes, so the save goes ahead without a prompt when validation raises neither
        // warning.
        var overrideValidation = MessageBoxDialogResult.Yes;

        var validationResult = _securableObjectProxy.Validate();

        if (validationResult == ValidationWarningType.InaccessibleChild)
        {
            overrideValidation = ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.YesNoCancel, Messages.InaccessibleChild);
        }
        else if (validationResult == ValidationWarningType.InaccessibleParent)
        {
            overrideValidation = ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.YesNoCancel, Messages.InaccessibleParent);
        }

        if (overrideValidation == MessageBoxDialogResult.Yes)
        {
            _securableObjectProxy.Update();
        }
        
        return overrideValidation;
    }

    private void BreakAndUpdatePermissionSet()
    {
        // Cleared first so that principals removed from the working copy drop out; each container
        // becomes one RoleAssignment built from its live role collection.
        _securableObjectProxy.RoleAssignments.Clear();

        foreach (var item in _permissionsSet)
        {
            var newPermissionSet = new RoleAssignment(item.Item.Principal, item.Collection);

            _securableObjectProxy.RoleAssignments.Add(newPermissionSet);
        }
    }

    private void InheritPermissionSet()
    {
        _securableObjectProxy.ResetRoleInheritance();
    }

    private void ReloadPermissionSet(IEnumerable<RoleAssignment> roleAssignments)
    {
        // Empties the set first; a null argument leaves it empty. ResetWatching is called on each
        // role collection and then on the whole set after all containers are added.
        _permissionsSet.Clear();

        if (roleAssignments != null)
        {
            foreach (var roleAssignment in roleAssignments)
            {
                var roleCollection = new ItemsWatchCollection<Role>(roleAssignment.Roles);
                roleCollection.ResetWatching();

                var roleContainer = new ItemCollectionContainer<BasicSecurityActor, Role>(
                    BuildPrincipalViewModel(roleAssignment.Member), roleCollection
                    );

                _permissionsSet.Add(roleContainer);
            }
        }

        _permissionsSet.ResetWatching();
    }

    private static BasicSecurityActor BuildPrincipalViewModel(IPrincipal member)
    {
        if (member is Group)
            return new GroupSimpleViewModel((Group)member);
        if (member is User)
            return new UserSimpleViewModel((User)member);

        // Any member that is neither a Group nor a User throws here, and the exception propagates
        // out of ReloadPermissionSet.
        throw new NotSupportedException("Only users anf groups can be part of PermissionSet");
    }

    #endregion
}
}
