/*
 * Opens a connection to the ECM server and hands it out as an EcmOperation. The server URL and
 * account come either from a configuration section or from constructor arguments. The login
 * material is either a token or an EcmUserCredentials object. GetEcmBuiltin connects lazily:
 * EnsureEcmConnectivity picks credentials before the token, CreatePConnection builds a login XML
 * document, and MakeEcmConnection opens the connection and replaces _ecm with a new EcmOperation.
 * ECMException raised while connecting becomes this library's exception type through
 * EcmOperation.TranslateEcmException.
 */
using System;
using System.Security;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.SharedServices.Exceptions;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
    internal class EcmConnectionManager
    {
        private readonly EcmMembershipConfiguration _config;
        private readonly string _ecmServerUrl;
        private readonly string _ecmAccount;
        private readonly string _ecmToken;
        private readonly EcmUserCredentials _ecmUserCredentials;
        /// <summary>
        /// Null until the first successful connect; each reconnect overwrites it with a new
        /// EcmOperation.
        /// </summary>
        private EcmOperation _ecm;


        internal EcmConnectionManager(Configuration.IConfigurationSource configSource)
        {
            // The server URL and account are copied into readonly fields here, so later changes to
            // the section object are not seen by this instance.
            _config = configSource.GetSection<EcmMembershipConfiguration>();
            _ecmServerUrl = _config.EcmServerUrl;
            _ecmAccount = _config.Account;
        }

        /// <summary>
        /// Token-based variant: with no stored credentials, EnsureEcmConnectivity logs in with this
        /// token.
        /// </summary>
        internal EcmConnectionManager(Configuration.IConfigurationSource configSource, string ecmToken)
            : this(configSource)
        {
            _ecmToken = ecmToken;
        }

        internal EcmConnectionManager(string ecmServerUrl, string ecmAccount)
        {
            _ecmServerUrl = ecmServerUrl;
            _ecmAccount = ecmAccount;
            // Builds an in-memory configuration so _config is set in the same way as in the
            // configuration-source constructors.
            _config = new EcmMembershipConfiguration
                          {
                              Account = ecmAccount,
                              EcmServerUrl = ecmServerUrl
                          };
        }

        internal EcmConnectionManager(string ecmServerUrl, string ecmAccount, EcmUserCredentials userCredentials)
            : this(ecmServerUrl, ecmAccount)
        {
            _ecmUserCredentials = userCredentials;
        }

        /// <summary>
        /// False before any connection has been made, which tells GetEcmBuiltin that it must
        /// connect.
        /// </summary>
        internal bool Connected { get { return _ecm != null && _ecm.Connected; } }

        public string ECMToken
        {
            get { return _ecmToken; }
        }

        /// <summary>
        /// Identifies the login: the token if one is set, otherwise "Domain\Username" from the
        /// credentials (e.g. "corp\jdoe"), otherwise an empty string. The password is never part of
        /// the key.
        /// </summary>
        public string GetHashKey()
        {
            if (_ecmToken != null)
            {
                return _ecmToken;
            }
            else if (_ecmUserCredentials != null)
            {
                return _ecmUserCredentials.GetHashKey();
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads through _ecm, so it needs a connection made by GetEcmBuiltin first.
        /// </summary>
        internal string LoginId { get { return _ecm.LoginId; } }

        /// <summary>
        /// Reconnects whenever there is no connection yet or the current one reports itself
        /// disconnected, then returns the live operation object.
        /// </summary>
        internal EcmOperation GetEcmBuiltin()
        {
            if (!Connected)
                EnsureEcmConnectivity();
            return _ecm;
        }

        private void EnsureEcmConnectivity()
        {
            // Stored credentials win when both credentials and a token are present; with neither,
            // the call fails with InvalidOperationException.
            if (_ecmUserCredentials != null)
            {
                Connect(_ecmUserCredentials);
                return;
            }
            if (!string.IsNullOrEmpty(ECMToken))
            {
                Connect(ECMToken);
                return;
            }
            throw new InvalidOperationException("Call to EnsureEcmConnectivity without ECM token or credentials");
        }

        private void Connect(EcmUserCredentials userCredentials)
        {
            try
            {
                CreatePConnection(userCredentials.Username, userCredentials.Domain, userCredentials.Password);
            }
            catch (ECMAPI.ECMException ex)
            {
                throw EcmOperation.TranslateEcmException(ex, _ecmServerUrl);
            }
        }

        private void Connect(string ticket)
        {
            try
            {
                CreatePConnection(ticket);
            }
            catch (ECMAPI.ECMException ex)
            {
                throw EcmOperation.TranslateEcmException(ex, _ecmServerUrl);
            }
        }

        /// <summary>
        /// Connects with credentials supplied by the caller rather than stored ones; they are not
        /// kept, so a later reconnect from GetEcmBuiltin still uses the stored login material.
        /// </summary>
        internal void Connect(string userName, string domain, string password)
        {
            try
            {
                CreatePConnection(userName, domain, password);
            }
            catch (ECMAPI.ECMException ex)
            {
                throw EcmOperation.TranslateEcmException(ex, _ecmServerUrl);
            }
        }

        private void CreatePConnection(string userName, string domain, string password)
        {
            var logger = new Diagnostics.Logger(EcmOperation.EcmLoggerCategory);

            logger.Verbose("Try to connect to ECM as user {1}\\{0}", userName, domain);

            // Each value is XML-escaped before it goes into element text; the ServerName element
            // carries the server URL and DomainName carries the account.
            string loginXml =string.Format(
                "<LoginInfo><NTDomainName>{0}</NTDomainName>" +
                "<ServerName>{1}</ServerName>" +
                "<UserName>{2}</UserName>" +
                "<Password>{3}</Password>" +
                "<DomainName>{4}</DomainName>" +
                "<ApplicationID>{5}</ApplicationID>" +
                "<LoginType>P</LoginType></LoginInfo>",
                SecurityElement.Escape(domain),
                SecurityElement.Escape(_ecmServerUrl),
                SecurityElement.Escape(userName),
                "<![CDATA[" + EscapeCData(password) + "]]>",
                SecurityElement.Escape(_ecmAccount),
                EcmOperation.ApplicationId);

            MakeEcmConnection(loginXml);

            logger.Verbose("Connected");
        }

        private void CreatePConnection(string ticket)
        {
            var logger = new Diagnostics.Logger(EcmOperation.EcmLoggerCategory);

            logger.Verbose("Try to connect to ECM with ticket");

            // A ticket login passes the ticket as an existing license ID; only the ticket and the
            // server URL are escaped, and the application ID constant is inserted as it is.
            string loginXml = string.Format(
                "<LoginInfo><ExistingLicenseID>{0}</ExistingLicenseID>" +
                "<Function>1</Function>" +
                "<LoginType>P</LoginType>" +
                "<ServerName>{1}</ServerName>" +
                "<ApplicationID>{2}</ApplicationID></LoginInfo>",
                SecurityElement.Escape(ticket),
                SecurityElement.Escape(_ecmServerUrl),
                EcmOperation.ApplicationId);

            MakeEcmConnection(loginXml);

            logger.Verbose("Connected");
        }

        /// <summary>
        /// Makes a value safe inside a CDATA section by splitting any "]]&gt;" across two sections:
        /// "a]]&gt;b" becomes "a]]]]&gt;&lt;![CDATA[&gt;b", which inside the outer CDATA reads back
        /// as "a]]&gt;b". Null passes through unchanged.
        /// </summary>
        private static string EscapeCData(string value)
        {
            if (value == null)
                return null;
            return value.Replace("]]>", "]]]]><![CDATA[>");
        }

        private void MakeEcmConnection(string loginXml)
        {
            // The ECM API is used only in a 32-bit process (pointer size of 4 bytes); a 64-bit
            // process gets ProviderNotAvailableException before any connection attempt.
            if (IntPtr.Size != 4)
                throw new ProviderNotAvailableException("ECM API provides support only for 32 bit mode");

            var connection = new ECMAPI.ECMConnection();
            var ecm = new ECMAPI.ECM(connection);
            string outputMsg;
            // The output message is not used; any ECMException thrown here is translated by the
            // calling Connect method.
            ecm.ECMConnection.ConnectPassthrough(loginXml, out outputMsg);

            // The domain ID is read from the connection after login and kept as the private domain
            // ID that the group-of-user lookups need.
            _ecm = new EcmOperation(_ecmServerUrl, _ecmAccount, connection.DomainID, ecm);
        }
    }
}
