using System.Diagnostics;
using System.Linq;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Security
{
	/// <summary>
	/// Represents an internal group. Groups are flat. Internal groups can own objects or be used for access to objects.
	/// </summary>
	/// <remarks>
	/// Internal group that is not read only.
	/// </remarks>
    public sealed class InternalGroup : Group
    {
        private Agilent.CyvaVik.Security.Data.InternalGroup _innerGroup;

        private MappedUsersCollection _users;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalGroup"/> class.
        /// </summary>
        public InternalGroup()
        {
            _innerGroup = new Agilent.CyvaVik.Security.Data.InternalGroup();
            State.Set(PrincipalState.NotCreatedYet);
        }

        internal InternalGroup(Connection connection, Agilent.CyvaVik.Security.Data.InternalGroup innerGroup)
            : base(connection)
        {
            _innerGroup = innerGroup;
            if (_innerGroup.Reference != null && _innerGroup.PrincipalReference != null)
                State.Set(PrincipalState.Mapped);
            else
                State.Set(PrincipalState.NotCreatedYet);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalGroup"/> class.
        /// </summary>
        /// <param name="groupName">Name of the internal group.</param>
        public InternalGroup(string groupName)
        {
            _innerGroup = new Agilent.CyvaVik.Security.Data.InternalGroup() { Name = groupName };
            State.Set(PrincipalState.NotCreatedYet);
        }

        /// <summary>
        /// Gets the Principal identifier. When called on a newly created <see cref="InternalGroup"/>, it will return 0.
        /// </summary>
        /// <remarks>
        /// Whenever a <see cref="InternalGroup"/> is created by the User manager, a <see cref="PrincipalRef"/> becomes available, and this PrincipalId
        /// can be used to have a valid reference. Before the User object is created, the function will always return 0.
        /// </remarks>
        public override int PrincipalId
        {
            get
            {
                return _innerGroup.PrincipalReference == null ? 0 : _innerGroup.PrincipalReference.Id;
            }
        }

        /// <summary>
        /// Gets or sets the name of the internal group.
        /// </summary>
        public override string Name
        {
            get { return _innerGroup.Name; }
            set { _innerGroup.Name = value; }
        }

        /// <summary>
        /// Gets the IsReadOnly property of internal group.
        /// </summary> 
        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the group Id. When called on a newly created <see cref="InternalGroup"/>, it will return 0.
        /// </summary>
        public override int Id
        {
            get
            {
                return _innerGroup.Reference != null ? _innerGroup.Reference.Id : 0;
            }
        }
                        
        /// <summary>
        /// Gets or sets the description of the internal group.
        /// </summary>
        public override string Description
        {
            get { return _innerGroup.Description; }
            set { _innerGroup.Description = value; }
        }

        /// <summary>
        /// Gets the users collection of this internal group.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override UserCollection Users
        {
            get
            {
                State.Check(PrincipalState.NotCreatedYet | PrincipalState.Mapped);

                if (_users == null)
                {
                    _users = new MappedUsersCollection(LoadUsers(), false);
                }

                return _users;
            }
        }

        /// <summary>
        /// Updates changes in an internal group.
        /// </summary>
        public override void Update()
        {
            State.Check(PrincipalState.Mapped);
            SecuityService.UpdateInternalGroup(_innerGroup);
            UpdateUsers();
        }

        /// <summary>
        /// Creates an internal group in the system.
        /// </summary>
        public override void Create(Connection connection)
        {
            State.Check(PrincipalState.NotCreatedYet);
            Connection = connection;
            InternalGroupRef reference = SecuityService.CreateInternalGroup(_innerGroup);
            // Now the _inernalGroup has PrincipalRef and GroupRef Obtained. Refresh it.
            _innerGroup = SecuityService.GetInternalGroupByRef(reference);
            State.Set(PrincipalState.Mapped);
            UpdateUsers();
        }

        /// <summary>
        /// Deletes an internal group in the user pool, which removes the internal group with the Id.
        /// </summary>
        public override void Delete()
        {
            State.Check(PrincipalState.Mapped);
            SecuityService.DeleteInternalGroup(_innerGroup.Reference);
            State.Set(PrincipalState.Deleted);
        }

        // Lazy load from security service.
        private System.Collections.Generic.IEnumerable<User> LoadUsers()
        {
            return State.Current == PrincipalState.NotCreatedYet
                ? new User[0]
                : SecuityService.GetUsersFromInternalGroup(_innerGroup.Reference)
                .Select(u => new User(Connection, u));

        }

        public static readonly System.Collections.Generic.IEqualityComparer<InternalGroup>
            IdComparer = new Comparer();

        private class Comparer : System.Collections.Generic.IEqualityComparer<InternalGroup>
        {
            public bool Equals(InternalGroup x, InternalGroup y)
            {
                if (x._innerGroup.Reference == null ||
                    y._innerGroup.Reference == null)
                    return ReferenceEquals(x, y);
                return x.Id == y.Id;
                
            }

            public int GetHashCode(InternalGroup obj)
            {
                return obj.Id.GetHashCode();
            }
        }

        private void UpdateUsers()
        {
            if(_users == null)
            {
                return;
            }
                
            // Removed items
            foreach (var removedUser in _users.RemovedItems)
            {
                removedUser.State.Check(PrincipalState.Mapped);
                SecuityService.RemoveUserFromInternalGroup(_innerGroup.Reference, removedUser.Reference);
                removedUser.Refresh();
            }

            // Added Items
            foreach (var addedUser in _users.AddedItems)
            {
                addedUser.State.Check(PrincipalState.Mapped);
                SecuityService.AddUserToInternalGroup(_innerGroup.Reference, addedUser.Reference);
                addedUser.Refresh();
            }

            _users.ResetTracking();
        }
    }
}
