using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// A user that a search of an authentication provider's directory found.
    /// </summary>
    public sealed class UserInfo
    {
        internal UserInfo(User user)
        {
            Name = user.Name;
            Domain = user.Domain;
            Description = user.Description;
        }

        public string Name { get; private set; }

        public string Domain { get; private set; }

        public string Description { get; private set; }
    }
}
