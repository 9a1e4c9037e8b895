/*
 * Backs a dialog that creates a new group or edits an existing one. The constructor loads every
 * mapped user and every role, preselects those the existing group already holds, and binds
 * SaveCommand to either the create path or the edit path. Saving checks name and description
 * through the indexer, writes the group's details and members, then adds or removes role
 * assignments on the site, instrument and project roots. It then closes the dialog and publishes
 * an event. Only items reported in AffectedObjects are written, so entries the user did not touch
 * stay as they are.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;


namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups
{
    public class GroupDetailsViewModel : DialogContentViewModel, IValidationSource, IDataErrorInfo
    {
        /// <summary>
        /// Limits applied by the indexer: a 51-character name fails, and a description of exactly
        /// 512 characters passes.
        /// </summary>
        protected const int NameLenghtLimit = 50;
        protected const int DescriptionLenghtLimit = 512;

        private readonly bool _isNew;
        private string _error;
        private bool _canEditGroupDetails;

        /// <summary>
        /// Opens the dialog in create mode with a fresh, empty GroupViewModel.
        /// </summary>
        public GroupDetailsViewModel()
            : this(new GroupViewModel(), true)
        {
        }

        public GroupDetailsViewModel(GroupViewModel group)
            : this(group, false)
        {
        }

        /// <summary>
        /// Group is assigned first because InitializeModelData reads Group.Id and
        /// Group.OriginalGroup.
        /// </summary>
        private GroupDetailsViewModel(GroupViewModel group, bool isNew)
        {
            Group = group;

            InitializeModelData();

            var connection = ConnectionPool.GetConnection();
            // Internal groups can always be edited; any other group type can be edited only when
            // user management is enabled on the connection.
            CanEditGroupDetails = Group.Type == GroupTypeEnum.Internal || connection.Security.IsUserManagementEnabled;

            _isNew = isNew;
            // The title and save handler are fixed here, so one instance can only ever create or
            // only ever edit.
            if (isNew)
            {
                Title = UIElements.CreateGroupTitle;
                SaveCommand = new RelayCommand<GroupDetailsViewModel>(OnGroupCreated);
            }
            else
            {
                Title = string.Format(UIElements.EditGroupTitle, Group.Title);
                SaveCommand = new RelayCommand<GroupDetailsViewModel>(OnGroupEdited);
            }
        }

        public GroupViewModel Group { get; private set; }
        public PropertyWatchCollection<RoleSelectionViewModel> Roles { get; set; }
        public PropertyWatchCollection<UserSelectionViewModel> Users { get; set; }
        public RelayCommand<GroupDetailsViewModel> SaveCommand { get; private set; }
        public bool IsNew { get { return _isNew; } }

        public bool CanEditGroupDetails
        {
            get
            {
                return _canEditGroupDetails;
            }
            set
            {
                SetValue(ref _canEditGroupDetails, value, "CanEditGroupDetails");
            }
        }

        private void InitializeModelData()
        {
            var security = ConnectionPool.GetConnection().Security;

            // Users are preselected only when exactly one internal group has this Id. With no
            // match, such as for an external group, groupUsers stays null and no user starts
            // selected.
            var group = from x in security.GetAllInternalGroups()
                        where x.Id == Group.Id
                        select x;
            var users = new ObservableCollection<UserSelectionViewModel>();
            var groupUsers = group.Count() == 1 ? @group.First().Users : null;
            foreach (var user in security.GetAllMappedUsers())
            {
                users.Add(new UserSelectionViewModel(user)
                {
                    IsSelected = groupUsers != null && groupUsers.Contains(user)
                });
            }
            // Watching IsSelected is what lets the save handlers read AffectedObjects and act only
            // on changed selections.
            Users = new PropertyWatchCollection<UserSelectionViewModel>(users, "IsSelected");
            OnPropertyChanged("Users");

            var connection = ConnectionPool.GetConnection();
            var roles = security.GetAllRoles();
            var roleModels = new ObservableCollection<RoleSelectionViewModel>();
            // Each query takes the first assignment on one securable root whose member is this
            // group. All three stay null when OriginalGroup is null, so no role starts selected.
            var groupRoleAssignmentsInternal = Group.OriginalGroup == null ? null : (from a in connection.ReadRoot().RoleAssignments where a.Member.PrincipalId == Group.OriginalGroup.PrincipalId select a).FirstOrDefault();
            var groupRoleAssignmentsInstruments = Group.OriginalGroup == null ? null : (from a in connection.Instruments.ReadRoot().RoleAssignments where a.Member.PrincipalId == Group.OriginalGroup.PrincipalId select a).FirstOrDefault();
            var groupRoleAssignmentsProjects = Group.OriginalGroup == null ? null : (from a in connection.Projects.ReadRoot().RoleAssignments where a.Member.PrincipalId == Group.OriginalGroup.PrincipalId select a).FirstOrDefault();
            foreach (var role in roles)
            {
                var roleIsAssignedInternally = groupRoleAssignmentsInternal != null && groupRoleAssignmentsInternal.Roles.Contains(role);
                var roleIsAssignedToInstruments = groupRoleAssignmentsInstruments != null && groupRoleAssignmentsInstruments.Roles.Contains(role);
                var roleIsAssignedToProjects = groupRoleAssignmentsProjects != null && groupRoleAssignmentsProjects.Roles.Contains(role);
                // A role starts selected if it is assigned on any of the three roots, not only on
                // the root that its subsystem maps to when saving.
                roleModels.Add(new RoleSelectionViewModel(role){IsSelected = roleIsAssignedInternally || roleIsAssignedToInstruments || roleIsAssignedToProjects});
            }
            Roles = new PropertyWatchCollection<RoleSelectionViewModel>(roleModels, "IsSelected");
            OnPropertyChanged("Roles");
        }

        private void OnGroupCreated(GroupDetailsViewModel model)
        {
            // Validation runs before anything is written; on failure the message is shown and the
            // dialog stays open.
            Error = DataValidator.Validate(this); 
            if (!string.IsNullOrEmpty(Error))
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Error);
                return;
            }
            try
            {
                var newGroup = new InternalGroup(model.Group.Name) { Description = model.Group.Description};
                // For a brand-new group, the Remove branch only runs for users who were
                // deselected, and those were never added to it.
                foreach (var userItem in model.Users.AffectedObjects)
                {
                    if (userItem.IsSelected)
                    {
                        newGroup.Users.Add(userItem.OriginalUser);
                    }
                    else
                    {
                        newGroup.Users.Remove(userItem.OriginalUser);
                    }
                }
                newGroup.Create(ConnectionPool.GetConnection());
                // Roles are applied after Create, so a failure here leaves the group created on
                // the server while the generic catch reports an error and the dialog stays open.
                UpdateGroupRoles(model, newGroup);
                Close(true);
                // The event is published only after every step has succeeded and the dialog has
                // closed.
                ServiceFactory.Events.GetEvent<GroupCreatedEvent>().Publish(newGroup);
            }
            catch (Agilent.CyvaVik.Security.GroupAlreadyExistsException)
            {
                ErrorHandler.Handle(string.Format(Errors.FailedToCreateGroupNameAlreadyExists, model.Group.Title), Errors.FailedToCreateGroupNameAlreadyExistsDetails);
            }
            catch (Exception e)
            {
                ErrorHandler.Handle(Errors.FailedToCreateGroup, e);
            }
        }

        /// <summary>
        /// Fetches the stored group by Id, choosing the internal or mapped lookup by type. For
        /// non-internal groups no validation runs and name, description and members are not
        /// written; only role changes are saved.
        /// </summary>
        private void OnGroupEdited(GroupDetailsViewModel model)
        {
            try
            {
                var security = ConnectionPool.GetConnection().Security;
                SharedServices.Security.Group groupToUpdate;
                if (Group.Type == GroupTypeEnum.Internal)
                {
                    groupToUpdate = security.GetInternalGroupById(model.Group.Id);
                }
                else
                {
                    groupToUpdate = security.GetMappedGroupById(model.Group.Id);
                }
                if (Group.Type == GroupTypeEnum.Internal)
                {
                    Error = DataValidator.Validate(this);
                    if (!string.IsNullOrEmpty(Error))
                    {
                        ServiceFactory.StandardDialogs.ShowInformationDialog(Error);
                        return;
                    }
                    // editing only allowed for local groups currently
                    groupToUpdate.Name = model.Group.Name;
                    groupToUpdate.Description = model.Group.Description;
                    foreach (var userItem in model.Users.AffectedObjects)
                    {
                        if (userItem.IsSelected)
                        {
                            groupToUpdate.Users.Add(userItem.OriginalUser);
                        }
                        else
                        {
                            groupToUpdate.Users.Remove(userItem.OriginalUser);
                        }
                    }
                    // Persists name, description and membership before any role changes are
                    // applied.
                    groupToUpdate.Update();
                }
                UpdateGroupRoles(model, groupToUpdate);
                Close(true);
                ServiceFactory.Events.GetEvent<GroupUpdatedEvent>().Publish(groupToUpdate);
            }
            catch (Exception e)
            {
                ErrorHandler.Handle(Errors.FailedToUpdateGroup, e);
            }
        }

        /// <summary>
        /// Routes each changed role by its subsystem: ECM and Records go to the site root,
        /// DataAcquisition to instruments, and Classifications to projects. The method then adds or
        /// removes a RoleAssignment for the group. All three collections are saved at the end, even
        /// those that had no changes.
        /// </summary>
        private static void UpdateGroupRoles(GroupDetailsViewModel model, IPrincipal group)
        {
            var connection = ConnectionPool.GetConnection();
            var site = connection.ReadRoot();
            var instruments = connection.Instruments.ReadRoot();
            var projects = connection.Projects.ReadRoot();
            foreach (var roleItem in model.Roles.AffectedObjects)
            {
                ISecurableObject roleObject;
                switch (roleItem.OriginalRole.Type)
                {
                    case Subsystem.Administrative:
                    case Subsystem.None:
                        roleObject = site;
                        break;
                    case Subsystem.Instrument:
                        roleObject = instruments;
                        break;
                    case Subsystem.Project:
                        roleObject = projects;
                        break;
                    default:
                        // This throw happens inside the loop, before any Save call, so changes
                        // already made to the assignment collections in memory are not saved.
                        throw new ArgumentOutOfRangeException("RoleType");
                }
                if (roleItem.IsSelected)
                {
                    roleObject.RoleAssignments.Add(new RoleAssignment(group, roleItem.OriginalRole));
                }
                else
                {
                    roleObject.RoleAssignments.Remove(new RoleAssignment(group, roleItem.OriginalRole));
                }
            }
            site.RoleAssignments.Save();
            instruments.RoleAssignments.Save();
            projects.RoleAssignments.Save();
        }

        /// <summary>
        /// Holds the text of the most recent validation; an empty or null value means the last
        /// check passed.
        /// </summary>
        public string Error
        {
            get
            {
                return _error;
            }
            private set
            {
                SetValue(ref _error, value, "Error");
            }
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// These names are handed to validation and must match the case labels in the indexer
        /// exactly, or a property goes unchecked.
        /// </summary>
        public IEnumerable<string> PropertiesToValidate
        {
            get
            {
                return new[]
                {
                    "Group.Name",
                    "Group.Description"
                };
            }
        }

        /// <summary>
        /// Returns null when a value is valid or the name is unknown. For example, an empty name
        /// returns NameShouldNotBeEmpty, and a null description passes because of the null check.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Group.Name":
                        if (String.IsNullOrEmpty(Group.Name))
                        {
                            return ValidationMessages.NameShouldNotBeEmpty;
                        }
                        if (Group.Name.Length > NameLenghtLimit)
                        {
                            return ValidationMessages.NameTooLong;
                        }
                        break;

                    case "Group.Description":
                        if (null != Group.Description && Group.Description.Length > DescriptionLenghtLimit)
                        {
                            return ValidationMessages.DescriptionTooLong;
                        }
                        break;
                }
                return null;
            }
        }

        #endregion
    }
}
