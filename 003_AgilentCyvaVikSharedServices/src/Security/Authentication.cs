/*
 * Static checks a client can run against a server before anyone logs in. Each call builds a new
 * security proxy for the given URI with an anonymous ticket and makes one service call, so nothing
 * is cached between calls. Most of them read one field of the current provider info.
 */
using System;
using System.ServiceModel;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using System.Collections.Generic;

namespace Agilent.CyvaVik.SharedServices.Security {
    public static class Authentication {
        private static ISecurityService GetSecurityInstance(Uri connectionUri) {
            // The anonymous ticket lets these queries run before any user session exists.
            SecurityServiceExceptionHandlingProxy proxy=new SecurityServiceExceptionHandlingProxy(connectionUri, new AnonymousTicket());
            return proxy.GetTransparentProxy();
        }

        public static bool IsLoginRequired(Uri connectionUri){
            // Login is needed for any user management style other than None.
            return GetSecurityInstance(connectionUri).GetCurrentProviderInfo().UserManagementStyle!=UserManagementStyle.None;
        }
        public static bool IsSingleSignOnEnabled(Uri connectionUri) { 
            UserSecurityPolicy userSecurityPolicy = GetSecurityInstance(connectionUri).GetUserSecurityPolicy();
            return userSecurityPolicy.IsSingleSignOnEnabled;
        }
        public static bool IsSingleSignOnPossible(Uri connectionUri) {
            return GetSecurityInstance(connectionUri).GetCurrentProviderInfo().IsSingleSignOnPossible;
        }

        public static bool IsDomainRequired(Uri connectionUri) {
            return GetSecurityInstance(connectionUri).GetCurrentProviderInfo().IsDomainRequired;
        }

        public static IEnumerable<string> GetAvailableDomains(Uri connectionUri) {
            return GetSecurityInstance(connectionUri).GetCurrentProviderInfo().AvailableDomains;
        }


        public static AuthenticationProviderDescription GetCurrentProviderDescription(Uri connectionUri) { 
            // Only the provider's display name is passed into the description.
            return new AuthenticationProviderDescription(GetSecurityInstance(connectionUri).GetCurrentProviderInfo().DisplayName);
        }

    }

    public class TechnicalAuthenticationException:SecurityException {
        /// <summary>
        /// Keeps the wrapped exception's message and holds the exception itself as the inner
        /// exception.
        /// </summary>
        internal TechnicalAuthenticationException(Exception e): base(e.Message, e){}
    }
}
