/*
 * Wraps a security-service user record for client code and tracks through PrincipalState whether
 * the user exists only locally, exists in the provider but is unmapped, is mapped, or has been
 * deleted. Each state-changing method checks the allowed states, calls the service, then replaces
 * or patches the wrapped record and sets the new state. Property setters only edit the local
 * record until Update sends it. Create moves from NotCreatedYet to NotMapped and then through Map
 * to Mapped, while Delete unmaps before deleting. Group lists load lazily until Refresh clears
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.Properties;
using DataType = Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Security
{
    public sealed class User : Principal
    {
        /// <summary>
        /// The data record that all properties read and write; Map and Create replace it with a
        /// freshly fetched copy, so code holding the old record sees stale data.
        /// </summary>
        private DataType.User _innerUser;
        /// <summary>
        /// Null means not loaded yet; Refresh resets both lists to null.
        /// </summary>
        private IEnumerable<InternalGroup> _internalGroups;
        private IEnumerable<ExternalGroup> _mappedGroups;

        internal User(Connection connection, DataType.User innerUser) : base(connection)
        {
            _innerUser = innerUser;

            // The state follows from the two references. No native reference means the user is not
            // in the provider yet (NotCreatedYet). A native reference without a mapped Reference
            // gives NotMapped, and both together give Mapped.
            if (_innerUser.NativeReference == null)
                State.Set(PrincipalState.NotCreatedYet);
            else
                State.Set(Reference == null ? PrincipalState.NotMapped : PrincipalState.Mapped);
        }

        /// <summary>
        /// Creates a new user. Call Create() to add it to DB.
        /// </summary>
        public User()
        {
            // Only the empty record is made here: no state is set and no connection is given, and
            // Create supplies the connection.
            _innerUser = new DataType.User();
        }

        internal UserRef Reference => _innerUser.Reference;

        internal NativeUserRef NativeReference => _innerUser.NativeReference;

        // read-only property overriden from Principal
        public override int Id => _innerUser.Reference == null ? 0 : _innerUser.Reference.Id;

        // derived read-only from Principal
        public override bool IsGroup => false;

        // read-only from Principal
        public override int PrincipalId => _innerUser.PrincipalReference == null ? 0 : _innerUser.PrincipalReference.Id;

        /// <summary>
        /// Name and Domain setters change only the local record; Update must be called to persist
        /// them, and Validate sends both values to the service.
        /// </summary>
        public override string Name
        {
            get { return _innerUser.Name; }
            set { _innerUser.Name = value; }
        }

        public string Domain
        {
            get { return _innerUser.Domain; }
            set { _innerUser.Domain = value; }
        }

        public void Update()
        {
            // Allowed for existing users whether mapped or not; CheckReadonly then blocks users
            // from non-Internal providers once a connection is attached.
            State.Check(PrincipalState.Mapped | PrincipalState.NotMapped);
            CheckReadonly();

            SecuityService.UpdateUser(_innerUser);
        }

        public void Map()
        {
            State.Check(PrincipalState.NotMapped);
            // MapUser returns only the new reference, so the full record is fetched again to fill
            // Reference, which Id and MappedIdComparer then use.
            var reference = SecuityService.MapUser(_innerUser.NativeReference);
            _innerUser = SecuityService.GetMappedUserByRef(reference);
            State.Set(PrincipalState.Mapped);
        }

        public void Unmap()
        {
            // When the provider supports full user management, removal goes through Delete, which
            // unmaps internally before deleting.
            if (Connection.Security.IsUserManagementEnabled) //this kind of user has own deletion -> further below
                throw new InvalidOperationException("This authentication provider supports deleting. Use Delete() instead of Map()");

            UnmapInternal();
        }

        private void UnmapInternal()
        {
            State.Check(PrincipalState.Mapped);

            // if we're unmapping ourselves, that's trouble
            if (Id == Connection.CurrentUser.UserId)
                throw new UserCannotBeUnmapedException();

            // Reference is cleared only after the service call, so Id then reads 0 and
            // MappedIdComparer falls back to object identity; if the call throws, the reference
            // and state stay as they were.
            SecuityService.UnmapUser(Reference);
            _innerUser.Reference = null;
            State.Set(PrincipalState.NotMapped);
        }

        public void Create(Connection connection, string password)
        {
            // The check uses the passed connection because the user does not hold one until the
            // assignment below.
            if (!connection.Security.IsUserManagementEnabled)
                throw new InvalidOperationException("This authentication provider does not support create");

            State.Check(PrincipalState.NotCreatedYet);

            Connection = connection;

            // Only the native reference of the created record is kept; the record is then reloaded
            // by that reference before mapping.
            var reference = SecuityService.CreateUser(_innerUser, password).NativeReference;

            _innerUser = SecuityService.GetUserByRef(reference);

            // NotMapped must be set before Map because Map requires that state; the user ends in
            // the Mapped state.
            State.Set(PrincipalState.NotMapped);
            Map();
        }

        public void Delete()
        {
            // Order matters: the read-only check runs first, and UnmapInternal requires Mapped and
            // refuses the current user. The native record is deleted only after the state is
            // NotMapped, so a user that was never mapped fails the Mapped check here.
            CheckReadonly();
            UnmapInternal();
            State.Check(PrincipalState.NotMapped);
            SecuityService.DeleteUser(_innerUser.NativeReference);
            State.Set(PrincipalState.Deleted);
        }

        public UserValidationResult Validate(string password)
        {
            State.Check(PrincipalState.Mapped | PrincipalState.NotMapped);
            // Validation goes by name and domain, not by reference, so it works for users that are
            // not mapped yet.
            return SecuityService.ValidateUser(Name, Domain, password).ToClientResult();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<InternalGroup> InternalGroups
        {
            get
            {
                // Only mapped users qualify because the lookup uses Reference; the first read
                // stores the result, and later reads reuse it until Refresh.
                State.Check(PrincipalState.Mapped);
                if (_internalGroups == null)
                    _internalGroups = LoadInternalGroups();
                return _internalGroups;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<ExternalGroup> MappedGroups
        {
            get
            {
                State.Check(PrincipalState.Mapped);
                if (_mappedGroups == null)
                    _mappedGroups = LoadMappedGroups();
                return _mappedGroups;
            }
        }

        public IEnumerable<int> GetUserPrincipalIds()
        {
            // There is no state check here, and the query uses Reference, which is null for an
            // unmapped user.
            return SecuityService.GetUserPrincipals(Reference).Select(p => p.Id);
        }

        /// <summary>
        /// MappedIdComparer compares by mapped Reference and ExternalIdComparer by provider
        /// NativeReference; the mapped and external user collections use them respectively.
        /// </summary>
        public static readonly IEqualityComparer<User> MappedIdComparer = new MappedUsersComparer();
        public static readonly IEqualityComparer<User> ExternalIdComparer = new ExternalUsersComparer();

        private class MappedUsersComparer : IEqualityComparer<User>
        {
            public bool Equals(User x, User y)
            {
                // Example: two wrappers fetched separately for the same mapped user are equal; two
                // unsaved wrappers are equal only if they are the same object, and a saved wrapper
                // never equals an unsaved one.
                if (x.Reference == null || y.Reference == null) // null references are not persisted, hence there can't be more indicators than the ObjectsReference (Equals)
                    return ReferenceEquals(x, y);
                else
                    return Equals(x.Reference, y.Reference);
            }

            public int GetHashCode(User obj)
            {
                // Returning 0 for every unsaved user keeps the hashing contract: any two users
                // this comparer calls equal get the same hash.
                if (obj.Reference == null) // objects without reference (not saved) are equal IF and ONLY IF they're the same object (ReferenceEquals)
                    return 0;
                else
                    return obj.Reference.GetHashCode();
            }
        }

        private class ExternalUsersComparer : IEqualityComparer<User>
        {
            public bool Equals(User x, User y)
            {
                if (x.NativeReference == null || y.NativeReference == null) // null references are not persisted, hence there can't be more indicators than the ObjectsReference (Equals)
                    return ReferenceEquals(x, y);
                else
                    return Equals(x.NativeReference, y.NativeReference);
            }

            public int GetHashCode(User obj)
            {
                if (obj.NativeReference == null) // objects without reference (not saved) are equal IF and ONLY IF they're the same object (ReferenceEquals)
                    return 0;
                else
                    return obj._innerUser.NativeReference.GetHashCode();
            }
        }

        /// <summary>
        /// A user with no connection, such as one made with the public constructor before Create,
        /// is editable; once connected, only Internal-provider users are.
        /// </summary>
        public override bool IsReadOnly => Connection != null && _innerUser.ProviderType != AuthenticationProviderType.Internal;

        /// <summary>
        /// Exact comparison, so any other state, including Deleted, yields false.
        /// </summary>
        public bool IsMapped => State.Current == PrincipalState.Mapped;

        public void SetPassword(string password)
        {
            // SetPassword is an administrative reset limited to writable users. ChangePassword has
            // no read-only check but is limited to the current user and needs the old password.
            State.Check(PrincipalState.Mapped | PrincipalState.NotMapped);
            CheckReadonly();
            SecuityService.SetPassword(_innerUser.NativeReference, password);
        }

        public void ChangePassword(string oldPassword, string password)
        {
            State.Check(PrincipalState.Mapped | PrincipalState.NotMapped);
            // Id is 0 for an unmapped user, so this passes only when the session's user id equals
            // this user's mapped id.
            if (Id != Connection.CurrentUser.UserId)
                throw new UserPermissionsException(Errors.UserCannotChangePasswordForAnotherUser);
            SecuityService.ChangePassword(_innerUser.NativeReference, oldPassword, password);
        }

        public void Disable()
        {
            State.Check(PrincipalState.Mapped);
            // The local flag is updated only after the service call returns, so AccountEnabled
            // matches the server without a reload; a failing call leaves the flag unchanged.
            SecuityService.SetUserIsEnabled(Reference, false);
            _innerUser.AccountEnabled = false;
        }

        public void Enable()
        {
            State.Check(PrincipalState.Mapped);
            SecuityService.SetUserIsEnabled(Reference, true);
            _innerUser.AccountEnabled = true;
        }

        public string Email
        {
            get { return _innerUser.Email; }
            set { _innerUser.Email = value; }
        }

        public string Title
        {
            get { return _innerUser.Title; }
            set { _innerUser.Title = value; }
        }

        public string Description
        {
            get { return _innerUser.Description; }
            set { _innerUser.Description = value; }
        }

        public string FullName
        {
            get { return _innerUser.FullName; }
            set { _innerUser.FullName = value; }
        }

        public string ContactInformation
        {
            get { return _innerUser.ContactInformation; }
            set { _innerUser.ContactInformation = value; }
        }

        public DateTime? LastPasswordChangeUtc
        {
            get { return _innerUser.LastPasswordChangeUtc; }
            set { _innerUser.LastPasswordChangeUtc = value; }
        }

        public bool AccountEnabled => _innerUser.AccountEnabled;

        public bool TemporaryLocked => _innerUser.TemporaryLocked;

        public bool CanChangePassword
        {
            get { return _innerUser.CanChangePassword; }
            set { _innerUser.CanChangePassword = value; }
        }

        public bool MustChangePassword
        {
            get { return _innerUser.MustChangePassword; }
            set { _innerUser.MustChangePassword = value; }
        }

        public DateTime CreationTimeUtc => _innerUser.CreationTimeUtc;

        public DateTime LastModificationTimeUtc => _innerUser.LastModificationTimeUtc;

        /// <summary>
        /// Clears the cached group lists so the next read of InternalGroups or MappedGroups queries
        /// the service again; the user record itself is not reloaded.
        /// </summary>
        internal void Refresh()
        {
            _internalGroups = null;
            _mappedGroups = null;
        }

        private void CheckReadonly()
        {
            if (IsReadOnly)
            {
                var msg = $"This user is not supposed to be changed since authentication provider type is {_innerUser.ProviderType}";
                throw new InvalidOperationException(msg);
            }
        }

        private IEnumerable<InternalGroup> LoadInternalGroups()
        {
            // The service call runs now, but Select builds new group wrappers each time the cached
            // sequence is enumerated.
            var groups = SecuityService.GetInternalGroupsOfUser(Reference);
            return groups.Select(g => new InternalGroup(Connection, g));
        }

        private IEnumerable<ExternalGroup> LoadMappedGroups()
        {
            var groups = SecuityService.GetAllMappedGroupsOfUser(Reference);
            return groups.Select(g => new ExternalGroup(Connection, g));
        }
    }
}
