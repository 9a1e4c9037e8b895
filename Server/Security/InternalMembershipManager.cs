/*
 * Keeps the internal provider's users as InternalUserRecord entries in the security store. Reads
 * go through SecurityState.Read and changes through SecurityState.Change, and callers get the
 * result of SecurityState.Copy instead of the stored User. Users are matched by name with
 * SameName, which ignores case, or by NativeReference through Find, which throws
 * UserNotFoundException for a missing record. The domain arguments are ignored throughout. Group
 * operations either throw or return empty arrays.
 */
using System;
using System.Linq;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security.Service
{
    /// <summary>
    /// The internal provider: users and salted password hashes that the server keeps itself, in the
    /// security store. It has no groups of its own (the configuration's internal groups serve).
    /// </summary>
    internal class InternalMembershipManager : IMembershipManager
    {
        public AuthenticationProviderType Type
        {
            get { return AuthenticationProviderType.Internal; }
        }

        public string GetExtAuthToken()
        {
            return null;
        }

        public string[] GetAllAvailableDomains()
        {
            return new string[0];
        }

        /// <summary>
        /// An unknown name and a wrong password both give Invalid, so the result does not show
        /// which check failed.
        /// </summary>
        public UserValidationResult ValidateUser(string userName, string domain, string password)
        {
            return SecurityState.Read(s =>
            {
                var record = s.InternalUsers.FirstOrDefault(u => SameName(u.User.Name, userName));
                return record != null && record.CheckPassword(password) ? UserValidationResult.Valid : UserValidationResult.Invalid;
            });
        }

        public User CreateUser(User userPrototype, string defaultPassword)
        {
            // An empty name is rejected with the same ArgumentNullException as a null prototype.
            if (userPrototype == null || string.IsNullOrEmpty(userPrototype.Name))
                throw new ArgumentNullException("userPrototype");
            return SecurityState.Change(s =>
            {
                // Uniqueness ignores case, so creating "admin" fails when "Admin" is stored.
                if (s.InternalUsers.Any(u => SameName(u.User.Name, userPrototype.Name)))
                    throw new UserAlreadyExistsException("A user named " + userPrototype.Name + " exists already.");
                var user = SecurityState.Copy(userPrototype);
                // The fields set from here to the record below overwrite whatever the prototype
                // carried. The new NativeReference is a fresh GUID in "N" format, which is 32 hex
                // digits without hyphens.
                user.Reference = null;
                user.PrincipalReference = null;
                user.NativeReference = new NativeUserRef(Guid.NewGuid().ToString("N"));
                user.ProviderType = AuthenticationProviderType.Internal;
                user.Domain = null;
                user.AccountEnabled = true;
                user.TemporaryLocked = false;
                user.CreationTimeUtc = user.LastModificationTimeUtc = DateTime.UtcNow;
                var record = new InternalUserRecord { User = user };
                // A null default password is stored as the empty string, so the account can still
                // get a password hash.
                record.SetPassword(defaultPassword ?? string.Empty);
                s.InternalUsers.Add(record);
                return SecurityState.Copy(user);
            });
        }

        /// <summary>
        /// Only the profile fields below are taken from the argument. Name, domain, enabled and
        /// lock flags, and the password stay as stored. The record is found by
        /// user.NativeReference.
        /// </summary>
        public User UpdateUser(User user)
        {
            return SecurityState.Change(s =>
            {
                var stored = Find(s, user.NativeReference).User;
                stored.FullName = user.FullName;
                stored.Description = user.Description;
                stored.Email = user.Email;
                stored.Title = user.Title;
                stored.ContactInformation = user.ContactInformation;
                stored.MustChangePassword = user.MustChangePassword;
                stored.CanChangePassword = user.CanChangePassword;
                stored.LastModificationTimeUtc = DateTime.UtcNow;
                return SecurityState.Copy(stored);
            });
        }

        public void DeleteUser(NativeUserRef userRef)
        {
            // Find throws for an unknown reference, so deleting a missing user raises
            // UserNotFoundException instead of doing nothing.
            SecurityState.Change(s => { s.InternalUsers.Remove(Find(s, userRef)); });
        }

        public User GetUserByRef(NativeUserRef userRef)
        {
            return SecurityState.Read(s => SecurityState.Copy(Find(s, userRef).User));
        }

        public User[] GetUsersByRefBatch(NativeUserRef[] userRefs)
        {
            // Each reference is looked up on its own, so one unknown reference makes the whole
            // batch throw.
            return userRefs.Select(GetUserByRef).ToArray();
        }

        public User GetUserByName(string name, string domain)
        {
            return SecurityState.Read(s =>
            {
                var record = s.InternalUsers.FirstOrDefault(u => SameName(u.User.Name, name));
                if (record == null)
                    throw new UserNotFoundException("User " + name + " is not found.");
                return SecurityState.Copy(record.User);
            });
        }

        public User[] SearchUsers(string pattern, string domain)
        {
            // This is a prefix match that ignores case, and a null pattern becomes "", which
            // matches every user.
            return SecurityState.Read(s => s.InternalUsers
                .Where(u => u.User.Name.StartsWith(pattern ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                .Select(u => SecurityState.Copy(u.User)).ToArray());
        }

        public void SetPassword(NativeUserRef userRef, string password)
        {
            // As in CreateUser, a null password becomes the empty string.
            SecurityState.Change(s => Find(s, userRef).SetPassword(password ?? string.Empty));
        }

        public ExternalGroup CreateGroup(ExternalGroup groupPrototype)
        {
            throw new OperationNotAllowedByProvider();
        }

        public ExternalGroup UpdateGroup(ExternalGroup group)
        {
            throw new OperationNotAllowedByProvider();
        }

        public void DeleteGroup(NativeGroupRef groupRef)
        {
            throw new OperationNotAllowedByProvider();
        }

        public ExternalGroup GetGroupByRef(NativeGroupRef groupRef)
        {
            // Single-group lookups throw GroupNotFoundException, while the search and membership
            // listings below return empty arrays.
            throw new GroupNotFoundException("The internal provider has no group " + groupRef + ".");
        }

        public ExternalGroup GetGroupByName(string name, string domain)
        {
            throw new GroupNotFoundException("The internal provider has no group " + name + ".");
        }

        public ExternalGroup[] SearchGroups(string pattern, string domain)
        {
            return new ExternalGroup[0];
        }

        public ExternalGroup[] GetGroupsOfUser(NativeUserRef userRef)
        {
            return new ExternalGroup[0];
        }

        public User[] GetUsersFromGroup(NativeGroupRef groupRef)
        {
            throw new GroupNotFoundException("The internal provider has no group " + groupRef + ".");
        }

        public void AddUserToGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            throw new OperationNotAllowedByProvider();
        }

        public void RemoveUserFromGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            throw new OperationNotAllowedByProvider();
        }

        public void Dispose()
        {
        }

        internal static bool SameName(string a, string b)
        {
            // Null and empty names compare equal, and letter case is ignored.
            return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private static InternalUserRecord Find(SecurityStore store, NativeUserRef userRef)
        {
            // A null reference gets the same UserNotFoundException as an unknown one. Matching
            // uses NativeUserRef.Equals.
            var record = userRef == null ? null : store.InternalUsers.FirstOrDefault(u => u.User.NativeReference.Equals(userRef));
            if (record == null)
                throw new UserNotFoundException("User " + userRef + " is not found.");
            return record;
        }
    }
}
