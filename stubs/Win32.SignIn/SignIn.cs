/*
 * Stand-in for the Win32 sign-in calls that AFS impersonation makes (advapi32 LogonUser and DuplicateToken,
 * kernel32 FormatMessage and CloseHandle), with the same signatures. No Windows account is signed in: LogonUser
 * accepts the one account that the setting Win32SignInAccount names ("domain\user", or "user" for an account of
 * this machine) with the password in the setting Win32SignInPassword (environment variables, else appSettings
 * keys), refuses every other with ERROR_LOGON_FAILURE, and hands out the token of the process's own account,
 * so that impersonating it changes nothing.
 */
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Win32.SignIn
{
    public static class Advapi32
    {
        internal const int ErrorLogonFailure = 1326;

        private static readonly WindowsIdentity Self = WindowsIdentity.GetCurrent();

        public static int LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, ref IntPtr phToken)
        {
            string account = Setting("Win32SignInAccount") ?? string.Empty;
            int slash = account.IndexOf('\\');
            string domain = slash < 0 ? Environment.MachineName : account.Substring(0, slash);
            if (account.Length == 0
                || !string.Equals(account.Substring(slash + 1), lpszUsername, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(domain, lpszDomain, StringComparison.OrdinalIgnoreCase)
                || Setting("Win32SignInPassword") != lpszPassword)
            {
                // As the native call does with SetLastError: Marshal.GetLastWin32Error reads it.
                var setLastError = typeof(Marshal).GetMethod("SetLastWin32Error",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                if (setLastError != null)
                    setLastError.Invoke(null, new object[] { ErrorLogonFailure });
                return 0;
            }
            phToken = Self.Token;
            return 1;
        }

        public static int DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle)
        {
            DuplicateTokenHandle = ExistingTokenHandle;
            return 1;
        }

        private static string Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? ConfigurationManager.AppSettings[name] : value;
        }
    }

    public static class Kernel32
    {
        /// <summary>Writes the text of a system error into lpBuffer; returns its length.</summary>
        public static int FormatMessage(int dwFlags, ref IntPtr lpSource, int dwMessageId, int dwLanguageId,
            ref string lpBuffer, int nSize, ref IntPtr Arguments)
        {
            lpBuffer = dwMessageId == Advapi32.ErrorLogonFailure
                ? "The user name or password is incorrect.\r\n"
                : string.Format("System error {0}.\r\n", dwMessageId);
            return lpBuffer.Length;
        }

        /// <summary>The tokens handed out belong to the process's own identity: nothing to close.</summary>
        public static bool CloseHandle(IntPtr handle)
        {
            return true;
        }
    }
}
