/*
 * Wraps a connected ECM API object together with the server URL, the account and the private
 * domain ID captured at login. EcmOperationExtentions and EcmProjectSecurityEnabler build on it.
 * It also maps ECM API exception codes to this library's exception types; the static overload
 * serves callers that have no instance yet, such as the connection manager during login.
 */
using System;
using Agilent.ECMAPI;
using Agilent.CyvaVik.Diagnostics;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
    internal class EcmOperation
    {
        /// <summary>
        /// Name of the ECM domain for built-in users and groups; the user and group lookups in
        /// EcmOperationExtentions pass it.
        /// </summary>
        internal const string ECMBuiltIn = "built-in";
        /// <summary>
        /// Application ID placed in the login XML and written into the custom settings.
        /// </summary>
        internal const string ApplicationId = "SS";
        internal const string EcmLoggerCategory = "ecm";


        internal const int ECMAccountDisabledCodeHack = -4004; // ECM incorrectly sends this code

        private readonly string _ecmServerUrl;
        private readonly string _ecmAccount;
        /// <summary>
        /// Domain ID taken from the connection at login; used when asking ECM for a user's groups.
        /// </summary>
        private readonly string _privateDomainId;
        private readonly ECM _ecm;

        internal EcmOperation(string ecmServerUrl, string ecmAccount, string privateDomainId, ECM ecm)
        {
            _ecmServerUrl = ecmServerUrl;
            _ecmAccount = ecmAccount;
            _privateDomainId = privateDomainId;
            _ecm = ecm;
        }

        public string PrivateDomainId { get { return _privateDomainId; } }
        public string EcmAccount { get { return _ecmAccount; } }
        public ECM ECM { get { return _ecm; } }

        public bool Connected { get { return _ecm.ECMConnection != null && _ecm.ECMConnection.Connected; } }
        public string LoginId { get { return _ecm.ECMConnection.LoginID; } }

        internal Exception TranslateEcmException(ECMException ex)
        {
            return TranslateEcmException(ex, _ecmServerUrl);
        }

        /// <summary>
        /// Logs the code in hex together with the message, then maps: -22 or -1 to
        /// ProviderNotAvailableException naming the server, -6, -75 or -76 to
        /// AuthenticationException, -77 to UserIsDisabledException, and -4004 to
        /// UserIsTemporarilyBlockedException. Any other code becomes ProviderNotAvailableException
        /// wrapping the original. The exception is returned, not thrown, so callers write "throw
        /// TranslateEcmException(...)".
        /// </summary>
        internal static Exception TranslateEcmException(ECMException ex, string ecmServerUrl)
        {
            var logger = new Logger(EcmLoggerCategory);
            logger.Verbose("ECM API Exception(0x{0:X}): {1}",ex.ECMCode, ex.Message);
            // Transform to a recognizable error
            if (ex.ECMCode == -22 || ex.ECMCode == -1)
                return new SharedServices.Exceptions.ProviderNotAvailableException(string.Format(Errors.ErrorECMNotAvailable, ecmServerUrl));
            if (ex.ECMCode == -6 || ex.ECMCode == -75 
                || ex.ECMCode == -76)
                return new AuthenticationException(ex.Message);
            if (ex.ECMCode == -77)
                return new UserIsDisabledException();
            if (ex.ECMCode == ECMAccountDisabledCodeHack)
                return new UserIsTemporarilyBlockedException();
            
            return new SharedServices.Exceptions.ProviderNotAvailableException("ECM error message: " + ex.Message, ex);
        }
    }
}
