using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.EntityServices.UserSettings
{
    /// <summary>
    /// Settings that a user keeps on an entity for himself.
    /// </summary>
    [ServiceContract]
    public interface IUserSettingsManager
    {
        [OperationContract]
        void WriteUserSettings(UserRef owner, DataObjectRef objRef, string name, Attachment value);

        /// <summary>Null when there is no such setting and <paramref name="throwIfNotFound"/> is false.</summary>
        [OperationContract]
        Attachment ReadUserSettings(UserRef owner, DataObjectRef objRef, string name, bool throwIfNotFound);

        [OperationContract]
        void DeleteUserSettings(UserRef owner, DataObjectRef objRef, string name);

        [OperationContract]
        bool DoesUserSettingsExist(UserRef owner, DataObjectRef objRef, string name);

        [OperationContract]
        string[] GetUserSettingsNames(UserRef owner, DataObjectRef objRef);
    }
}
