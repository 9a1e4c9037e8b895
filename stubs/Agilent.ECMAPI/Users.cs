/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): users and groups of the server, see EcmServer.cs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.ECMAPI
{
    public class UserInfo
    {
        private readonly ECM _ecm;

        public UserInfo(ECM ecm)
        {
            _ecm = ecm;
            ID = new ECMObjectID(null);
        }

        internal UserInfo(ECM ecm, EcmUser user, string domainId)
            : this(ecm)
        {
            Fill(user, domainId);
        }

        /// <summary>Empty until the user is loaded.</summary>
        public ECMObjectID ID { get; private set; }
        public string UserName { get; private set; }
        /// <summary>domain::user name::server domain id::user id</summary>
        public string FullUserID { get; private set; }
        public string FullName { get; private set; }
        public string Email { get; private set; }
        public string Description { get; private set; }
        public string Title { get; private set; }
        public bool AccountDisabled { get; private set; }
        public bool MustChangePassword { get; private set; }

        /// <summary>Loads the named user of the domain; the ID stays empty if there is none.</summary>
        public void LoadFromECM(string domain, string userName)
        {
            _ecm.EnsureConnected();
            EcmServer.Read(data =>
            {
                EcmUser user = data.FindUser(domain, userName);
                if (user != null)
                    Fill(user, data.DomainID);
                return user;
            });
        }

        private void Fill(EcmUser user, string domainId)
        {
            ID = new ECMObjectID(user.Id);
            UserName = user.UserName;
            FullUserID = string.Join("::", user.Domain ?? EcmServer.BuiltInDomain, user.UserName, domainId, user.Id);
            FullName = user.FullName;
            Email = user.Email;
            Description = user.Description;
            Title = user.Title;
            AccountDisabled = user.Disabled;
            MustChangePassword = user.MustChangePassword;
        }
    }

    public class UserInfos : List<UserInfo>
    {
        private readonly ECM _ecm;

        public UserInfos(ECM ecm)
        {
            _ecm = ecm;
        }

        /// <summary>Loads all users of the domain.</summary>
        public void LoadFromECM(string domain)
        {
            _ecm.EnsureConnected();
            Clear();
            AddRange(EcmServer.Read(data => data.Users.Where(u => EcmServer.SameDomain(u.Domain, domain))
                .Select(u => new UserInfo(_ecm, u, data.DomainID)).ToList()));
        }

        public UserInfo FindByID(ECMObjectID id)
        {
            return this.FirstOrDefault(u => string.Equals(u.ID.StringValue, id.StringValue, StringComparison.OrdinalIgnoreCase));
        }

        public UserInfo FindByUserName(string userName)
        {
            return this.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class GroupInfo
    {
        internal GroupInfo(EcmGroup group)
        {
            ID = group.Id;
            Name = group.Name;
            Description = group.Description;
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
    }

    public class GroupInfos : List<GroupInfo>
    {
        private readonly ECM _ecm;

        public GroupInfos(ECM ecm)
        {
            _ecm = ecm;
        }

        /// <summary>Loads all groups of the domain.</summary>
        public void LoadFromECM(string domain)
        {
            _ecm.EnsureConnected();
            Clear();
            AddRange(EcmServer.Read(data => data.Groups.Where(g => EcmServer.SameDomain(g.Domain, domain))
                .Select(g => new GroupInfo(g)).ToList()));
        }

        public GroupInfo FindByID(string id)
        {
            return this.FirstOrDefault(g => string.Equals(g.ID, id, StringComparison.OrdinalIgnoreCase));
        }
    }
}
