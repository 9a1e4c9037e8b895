// Stand-in for the ECM server's client API (Agilent.ECMAPI): the stand-in's own entry, not part of the API.
// The callers have no member that creates ECM users or groups; tests and operators add them here (see EcmServer.cs
// for where they are kept).
using System;
using System.Linq;

namespace Agilent.ECMAPI
{
    public static class EcmStubDirectory
    {
        /// <summary>Adds a user, or updates the one of that name; returns the user id.</summary>
        public static string AddUser(string userName, string password, string fullName = null, string email = null,
            bool disabled = false, string domain = EcmServer.BuiltInDomain)
        {
            return EcmServer.Change(data =>
            {
                EcmUser user = data.FindUser(domain, userName);
                if (user == null)
                {
                    user = new EcmUser { Id = Guid.NewGuid().ToString(), Domain = domain, UserName = userName };
                    data.Users.Add(user);
                }
                user.PasswordHash = EcmServer.Hash(password);
                user.FullName = fullName;
                user.Email = email;
                user.Disabled = disabled;
                return user.Id;
            });
        }

        /// <summary>Adds a group, or finds the one of that name, and adds the named users of its domain to it; returns the group id.</summary>
        public static string AddGroup(string name, string[] userNames, string description = null,
            string domain = EcmServer.BuiltInDomain)
        {
            return EcmServer.Change(data =>
            {
                EcmGroup group = data.FindGroup(domain, name);
                if (group == null)
                {
                    group = new EcmGroup { Id = Guid.NewGuid().ToString(), Domain = domain, Name = name };
                    data.Groups.Add(group);
                }
                group.Description = description;
                foreach (string userName in userNames ?? new string[0])
                {
                    EcmUser user = data.FindUser(domain, userName);
                    if (user == null)
                        throw new ECMException(-6, "No such user: " + userName);
                    if (!group.UserIds.Contains(user.Id))
                        group.UserIds.Add(user.Id);
                }
                return group.Id;
            });
        }
    }
}
