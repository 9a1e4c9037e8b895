using System.Diagnostics;
using System.Linq;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents an external group. Groups can be created, deleted, or used to add Users from an external user pool. An External group
    /// or External Users is one mapped from an external identity provider. Calls to Create, Update, and Delete are validated,
    /// and could throw exceptions if invalid properties are attempted to be modified.
    /// </summary>
    public sealed class ExternalGroup : Group
    {
        private Agilent.CyvaVik.Security.Data.ExternalGroup _innerGroup;

        private MappedUsersCollection _mappedUsers;
        private ExternalUsersCollection _externalUsers;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalGroup"/> class.
        /// </summary>
        /// <param name="groupName">Name of the external group.</param>
        /// <remarks>
        /// To create a external group in the CyvaVik Framework, create the external group using to this constructor then call <see cref="Create"/>.
        /// </remarks>
        public ExternalGroup(string groupName)
        {
            _innerGroup = new Agilent.CyvaVik.Security.Data.ExternalGroup { Name = groupName };
        }

        internal ExternalGroup(Connection connection, Agilent.CyvaVik.Security.Data.ExternalGroup innerGroup)
            : base(connection)
        {
            _innerGroup = innerGroup;
            if (_innerGroup.Reference != null && _innerGroup.PrincipalReference != null)
            {
                State.Set(PrincipalState.Mapped);
            }
            else
            {
                State.Set(_innerGroup.NativeReference == null ? PrincipalState.NotCreatedYet : PrincipalState.NotMapped);
            }
        }

        /// <summary>
        /// Gets the Principal identifier. When called on a newly created <see cref="ExternalGroup"/>, it will return 0.
        /// </summary>
        /// <remarks>
        /// Whenever a <see cref="ExternalGroup"/> is mapped, a <see cref="PrincipalRef"/> becomes available, and this PrincipalId
        /// can be used to have a valid reference. Before the group is mapped, the function will always return 0.
        /// </remarks>
        public override int PrincipalId
        {
            get
            {
                return _innerGroup.PrincipalReference == null ? 0 : _innerGroup.PrincipalReference.Id;
            }
        }

        /// <summary>
        /// Gets or sets the name of the external group.
        /// </summary>
        public override string Name
        {
            get { return _innerGroup.Name; }
            set { _innerGroup.Name = value; }
        }

        /// <summary>
        /// Checks if current group (external group) is read only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return Connection != null && _innerGroup.ProviderType != AuthenticationProviderType.Internal; }
        }

        /// <summary>
        /// Indicates whether the external group is mapped. This read-only property is true if the group is mapped;
        /// otherwise, it is false.
        /// </summary>
        /// <remarks>
        /// External groups can be unmapped and still function. Refer to security concepts for more information
        /// on unmapped principals and their effects.
        /// </remarks>
        public bool IsMapped
        {
            get { return State.Current == PrincipalState.Mapped; }

        }

        /// <summary>
        /// Gets the group Id. When called on a newly created <see cref="ExternalGroup"/>, it will return 0.
        /// </summary>
        public override int Id
        {
            get
            {
                return _innerGroup.Reference != null ? _innerGroup.Reference.Id : 0;
            }
        }

        /// <summary>
        /// Gets of the Domain to which an external group belongs. External users of a group must belong to the same domain.
        /// </summary>
        public string Domain
        {
            get { return _innerGroup.Domain; }
            set { _innerGroup.Domain = value; }
        }

        /// <summary>
        /// Gets or sets the description of the external group.
        /// </summary>
        public override string Description
        {
            get { return _innerGroup.Description; }
            set { _innerGroup.Description = value; }
        }

        /// <summary>
        /// Gets the list of users currently mapped to the external group. 
        /// </summary>
        /// <remarks>
        /// For unmapped external groups the users property will always return an empty list of users.
        /// </remarks>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override UserCollection Users
        {
            get
            {
                State.Check(PrincipalState.NotCreatedYet | PrincipalState.Mapped | PrincipalState.NotMapped);

                if (_mappedUsers == null)
                {
                    _mappedUsers = new MappedUsersCollection(LoadMappedUsers(), true);
                }

                return _mappedUsers;
            }
        }

        /// <summary>
        /// Gets the list of users to be added or removed from a native group.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public UserCollection ExternalUsers
        {
            get
            {
                State.Check(PrincipalState.NotCreatedYet | PrincipalState.Mapped | PrincipalState.NotMapped);

                if (_externalUsers == null)
                {
                    _externalUsers = new ExternalUsersCollection(LoadExternalUsers());
                }

                return _externalUsers;
            }
        }

        /// <summary>
        /// Updates the properties of the external group that is mapped or is waiting to be mapped.
        /// </summary>
        public override void Update()
        {
            State.Check(PrincipalState.Mapped | PrincipalState.NotMapped);

            SecuityService.UpdateExternalGroup(_innerGroup);
            UpdateExternalUsers();
        }


        /// <summary>
        /// Creates an external group in the system. Specifies the name and domain. Cannot create a mapped external
        /// group. Map has to call separately.
        /// </summary>
        public override void Create(Connection connection)
        {
            State.Check(PrincipalState.NotCreatedYet);

            Connection = connection;
            _innerGroup = SecuityService.CreateExternalGroup(_innerGroup);
            State.Set(PrincipalState.NotMapped);
            UpdateExternalUsers();
        }

        /// <summary>
        /// Deletes an external group in the user pool, which removes the external group with the Id.
        /// </summary>
        public override void Delete()
        {
            State.Check(PrincipalState.NotMapped);
            SecuityService.DeleteExternalGroup(_innerGroup.NativeReference);
            State.Set(PrincipalState.Deleted);
        }

        /// <summary>
        /// Maps the external group in CyvaVik.
        /// </summary>
        /// <remarks>
        /// With <see cref="IsMapped"/> property check if the group is mapped or not.
        /// </remarks>
        public void Map()
        {
            // Map() with an already mapped group should throw,
            State.Check(PrincipalState.NotMapped);

            ExternalGroupRef mapResult = SecuityService.MapGroup(_innerGroup.NativeReference);
            _innerGroup = SecuityService.GetMappedGroupByRef(mapResult);
            State.Set(PrincipalState.Mapped);
            _mappedUsers = null;
        }

        /// <summary>
        /// Unmaps a group in the security system, which removes the <code>ExternalGroupRef</code> and <code>PrincipalRef</code>.
        /// </summary>
        /// <remarks>
        /// Once group is unmapped, the user role assignments will be removed for all internal users in the group that did not belong to any other mapped groups.
        /// </remarks>
        public void Unmap()
        {
            State.Check(PrincipalState.Mapped);
            SecuityService.UnmapGroup(_innerGroup.Reference);
            _innerGroup.Reference = null;
            _innerGroup.PrincipalReference = null;
            State.Set(PrincipalState.NotMapped);

            _mappedUsers = null;
        }

        public static readonly System.Collections.Generic.IEqualityComparer<ExternalGroup>
            IdComparer = new Comparer();

        private class Comparer : System.Collections.Generic.IEqualityComparer<ExternalGroup>
        {
            public bool Equals(ExternalGroup x, ExternalGroup y)
            {
                if (x._innerGroup.NativeReference == null ||
                    y._innerGroup.NativeReference == null)
                    return ReferenceEquals(x, y);
                return x._innerGroup.NativeReference.Id ==
                    y._innerGroup.NativeReference.Id;
            }

            public int GetHashCode(ExternalGroup obj)
            {
                return obj._innerGroup == null || obj._innerGroup.NativeReference == null ? 0 : obj._innerGroup.NativeReference.Id.GetHashCode();
            }
        }

        private void UpdateExternalUsers()
        {
            if (_externalUsers == null)
            {
                return;
            }

            // Removed items
            foreach (var removedUser in _externalUsers.RemovedItems)
            {
                removedUser.State.Check(PrincipalState.Mapped | PrincipalState.NotMapped);
                SecuityService.RemoveUserFromExternalGroup(_innerGroup.NativeReference, removedUser.NativeReference);
                removedUser.Refresh();
            }

            // Added Items
            foreach (var addedUser in _externalUsers.AddedItems)
            {
                addedUser.State.Check(PrincipalState.Mapped | PrincipalState.NotMapped);
                SecuityService.AddUserToExternalGroup(_innerGroup.NativeReference, addedUser.NativeReference);
                addedUser.Refresh();
            }

            _externalUsers.ResetTracking();
            _mappedUsers = null;
        }


        private System.Collections.Generic.IEnumerable<User> LoadExternalUsers()
        {
            return State.Current == PrincipalState.NotCreatedYet
                ? new User[0]
                : SecuityService.GetUsersFromExternalGroup(_innerGroup.NativeReference)
                .Select(u => new User(Connection, u));
        }

        private System.Collections.Generic.IEnumerable<User> LoadMappedUsers()
        {
            return State.Current != PrincipalState.Mapped
                ? new User[0]
                : SecuityService.GetAllMappedUsersOfGroup(_innerGroup.Reference).Select(u => new User(Connection, u));
        }
    }


}
