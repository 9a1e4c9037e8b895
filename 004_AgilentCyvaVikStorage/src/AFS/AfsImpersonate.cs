using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Agilent.CyvaVik.Storage.Properties;
#if WIN32_SIGNIN_STANDIN
using static Win32.SignIn.Advapi32;
using static Win32.SignIn.Kernel32;
#endif

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// Authenticates the user. Impersonates the user.
    /// </summary>
    /// <remarks>
    /// Using other methods to create solution explained in MSDN at
    /// Windows".Net Framework - [How to: Impersonate a User by using the .NET Framework]
    /// (http://msdn.microsoft.com/en-us/library/w070t6ka(VS.80).aspx).
    /// </remarks>
    internal class AfsImpersonate : IDisposable
    {
        #region Windows API Function Declarations
        const int LOGON32_PROVIDER_DEFAULT = 0;
        const int LOGON32_LOGON_INTERACTIVE = 2;
        const int SecurityImpersonation = 2;


#if !WIN32_SIGNIN_STANDIN
        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int LogonUser(String lpszUsername, String lpszDomain, String lpszPassword,
                                            int dwLogonType, int dwLogonProvider, ref IntPtr phToken);
#endif

        const int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x100;
        const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x200;
        const int FORMAT_MESSAGE_FROM_SYSTEM = 0x1000;
#if !WIN32_SIGNIN_STANDIN
        [DllImport("kernel32.dll")]
        static extern int FormatMessage(int dwFlags, ref IntPtr lpSource, int dwMessageId, int dwLanguageId,
                                    ref String lpBuffer, int nSize, ref IntPtr Arguments);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);
#endif
        #endregion

        private WindowsImpersonationContext _impersonatedUser;
        private IntPtr _tokenHandle = new IntPtr(0);
        private IntPtr _dupeTokenHandle = new IntPtr(0);

        private string GetErrorMessage(int errorCode)
        {
            int messageSize = 255;
            String lpMsgBuf = null;
            int dwFlags = FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS;

            IntPtr ptrlpSource = IntPtr.Zero;
            IntPtr ptrVaArguments = IntPtr.Zero;

            FormatMessage(dwFlags, ref ptrlpSource, errorCode, 0, ref lpMsgBuf, messageSize, ref ptrVaArguments);
            return lpMsgBuf.Trim();
        }

        public void Impersonate(string domainName, string userName, string password)
        {
            if (string.IsNullOrEmpty(domainName))
            {
                domainName = Environment.MachineName;
            }

            _tokenHandle = new IntPtr(0);
            _dupeTokenHandle = new IntPtr(0);

            int ret = LogonUser(userName, domainName, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT,
                            ref _tokenHandle);
            if (ret == 0)
            {
                var error = Marshal.GetLastWin32Error();
                var msg = string.Format(Resources.Error_AFS_LogonUserFailed, error, GetErrorMessage(error));
                throw new AuthenticationException(msg);
            }

            ret = DuplicateToken(_tokenHandle, SecurityImpersonation, ref _dupeTokenHandle);
            if (ret == 0)
            {
                CloseHandle(_tokenHandle);
                throw new AuthenticationException(Resources.Error_AFS_DuplicateToken);
            }

            using (var winId = new WindowsIdentity(_dupeTokenHandle))
            {
                _impersonatedUser = winId.Impersonate();
            }
        }

        private void StopImpersonation()
        {
            if (_impersonatedUser != null)
            {
                try
                {
                    _impersonatedUser.Undo();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (_tokenHandle != IntPtr.Zero)
                    {
                        CloseHandle(_tokenHandle);
                    }
                    if (_dupeTokenHandle != IntPtr.Zero)
                    {
                        CloseHandle(_dupeTokenHandle);
                    }
                    _impersonatedUser = null;
                }
            }
        }

        public void Dispose()
        {
            StopImpersonation();
        }

    }
}
