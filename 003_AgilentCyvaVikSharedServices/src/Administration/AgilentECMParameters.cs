using Agilent.CyvaVik.Administration.Data;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// How to reach an ECM server: its address, the ECM account, and the user (with domain and
    /// password) to sign in as.
    /// </summary>
    public class AgilentECMParameters
    {
        public string EcmServerUrl { get; set; }

        public string Account { get; set; }

        public string Domain { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        internal EcmParams ToData()
        {
            return new EcmParams { EcmServerUrl = EcmServerUrl, Account = Account, Domain = Domain, UserName = UserName, Password = Password };
        }
    }
}
