/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): a licence (login) on the server, see EcmServer.cs.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Agilent.ECMAPI
{
    /// <summary>
    /// A connection holds one licence. ConnectPassthrough takes a LoginInfo document: either the user's
    /// credentials (ServerName, UserName, Password, DomainName = ECM account, NTDomainName, ApplicationID,
    /// LoginType) or an existing licence (ExistingLicenseID) from which a further licence is taken.
    /// </summary>
    public class ECMConnection
    {
        public bool Connected { get; private set; }

        public string LoginID { get; private set; }

        /// <summary>The server's private domain id.</summary>
        public string DomainID { get; private set; }

        public void ConnectPassthrough(string loginXml, out string loginResults)
        {
            XElement info = XElement.Parse(loginXml);
            Func<string, string> get = name => ((string)info.Element(name)) ?? string.Empty;

            if (get("ServerName").Trim().Length == 0)
                throw new ECMException(-22, "No ECM server was named.");

            EcmLicence licence = EcmServer.Change(data =>
            {
                EcmUser user;
                string account;
                string existing = get("ExistingLicenseID");
                if (existing.Length != 0)
                {
                    EcmLicence parent = data.Licences.FirstOrDefault(l => l.Id == existing);
                    user = parent == null ? null : data.Users.FirstOrDefault(u => u.Id == parent.UserId);
                    if (user == null)
                        throw new ECMException(-75, "The licence is not valid.");
                    account = parent.Account;
                }
                else
                {
                    user = data.FindUser(get("NTDomainName"), get("UserName"));
                    if (user == null || user.PasswordHash != EcmServer.Hash(get("Password")))
                        throw new ECMException(-6, "Invalid user name or password.");
                    account = get("DomainName");
                }
                if (user.Disabled)
                    throw new ECMException(-77, "The user account is disabled.");

                var created = new EcmLicence
                {
                    Id = Guid.NewGuid().ToString(),
                    UserId = user.Id,
                    Account = account
                };
                data.Licences.Add(created);
                DomainID = data.DomainID;
                return created;
            });

            LoginID = licence.Id;
            Connected = true;
            loginResults = new XElement("LoginResults", new XElement("LoginID", LoginID)).ToString();
        }

        /// <summary>Gives the licence back; licences taken from it stay valid.</summary>
        public void Disconnect()
        {
            if (!Connected)
                return;
            string id = LoginID;
            EcmServer.Change(data => data.Licences.RemoveAll(l => l.Id == id));
            Connected = false;
        }
    }
}
