/*
 * Wraps a UserInfo record as a user actor view model, copying its name, description and domain
 * into the base properties.
 */
using Agilent.CyvaVik.SharedServices.Administration;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users
{
    public class NativeUserViewModel : NativeActorViewModel
    {
        public string Id { get; private set; }

        public override string ObjectType
        {
            get
            {
                return BasicSecurityActor.SecurityObjectType.User.ToString();
            }
        }

        public UserInfo NativeUser { get; set; }

        public NativeUserViewModel(UserInfo user)
        {
            NativeUser = user;

            Name = user.Name;
            Description = user.Description;
            // Id holds the user's name, not a separate identifier.
            Id = user.Name;
            Domain = user.Domain;
        }

    }
}
