using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.UserSettings
{
    /// <summary>The user has no setting of that name on the entity.</summary>
    [Serializable]
    public class UserSettingNotFoundException : EntityServicesException
    {
        public UserSettingNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected UserSettingNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
