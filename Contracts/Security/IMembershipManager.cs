using System;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security
{
    /// <summary>
    /// A membership provider (the server's own users, ECM, a Windows domain, the local machine):
    /// the users and groups it holds, in its own references. Providers whose users are read-only
    /// throw <see cref="OperationNotAllowedByProvider"/> from the changing members.
    /// </summary>
    public interface IMembershipManager : IDisposable
    {
        AuthenticationProviderType Type { get; }

        /// <summary>
        /// The provider's own sign-in token, or null where it has none.
        /// </summary>
        string GetExtAuthToken();

        string[] GetAllAvailableDomains();

        UserValidationResult ValidateUser(string userName, string domain, string password);

        User CreateUser(User userPrototype, string defaultPassword);
        User UpdateUser(User user);
        void DeleteUser(NativeUserRef userRef);
        User GetUserByRef(NativeUserRef userRef);
        User[] GetUsersByRefBatch(NativeUserRef[] userRefs);
        User GetUserByName(string name, string domain);
        User[] SearchUsers(string pattern, string domain);
        void SetPassword(NativeUserRef userRef, string password);

        ExternalGroup CreateGroup(ExternalGroup groupPrototype);
        ExternalGroup UpdateGroup(ExternalGroup group);
        void DeleteGroup(NativeGroupRef groupRef);
        ExternalGroup GetGroupByRef(NativeGroupRef groupRef);
        ExternalGroup GetGroupByName(string name, string domain);
        ExternalGroup[] SearchGroups(string pattern, string domain);
        ExternalGroup[] GetGroupsOfUser(NativeUserRef userRef);
        User[] GetUsersFromGroup(NativeGroupRef groupRef);
        void AddUserToGroup(NativeGroupRef groupRef, NativeUserRef userRef);
        void RemoveUserFromGroup(NativeGroupRef groupRef, NativeUserRef userRef);
    }
}
