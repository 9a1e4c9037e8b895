/*
 * Wraps a security User for display, copying its name, description, domain and Id and keeping the
 * original as Principal (the counterpart of GroupSimpleViewModel).
 */
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users
{
    public class UserSimpleViewModel : BasicSecurityActor
    {
        public override string ObjectType
        {
            get { return SecurityObjectType.User.ToString(); }
        }

        public override IPrincipal Principal
        {
            get { return OriginalUser; }
        }

        public User OriginalUser { get; set; }

        /// <summary>
        /// Leaves OriginalUser null, for an account not created yet.
        /// </summary>
        protected UserSimpleViewModel()
        {
        }

        public UserSimpleViewModel(User user)
        {
            Name = user.Name;
            Description = user.Description;
            Domain = user.Domain;
            Id = user.Id;
            OriginalUser = user;
        }
    }
}
