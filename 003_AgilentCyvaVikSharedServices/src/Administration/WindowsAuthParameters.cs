using Agilent.CyvaVik.Administration.Data;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// A Windows domain and the domain user (with password) to read it as.
    /// </summary>
    public class WindowsAuthParameters
    {
        public string Domain { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        internal WindowsDomainParams ToData()
        {
            return new WindowsDomainParams { Domain = Domain, UserName = UserName, Password = Password };
        }
    }
}
