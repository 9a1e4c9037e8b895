using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Notification.Data;

namespace Agilent.CyvaVik.Notification
{
    /// <summary>
    /// Who is told by e-mail of which events on a record.
    /// </summary>
    [ServiceContract]
    public interface INotificationRegistrationManager
    {
        [OperationContract]
        EntityRegistrations ReadRegistrations(DataObjectRef entity);

        /// <summary>Replaces the registrations of the record.</summary>
        [OperationContract]
        void UpdateRegistrations(DataObjectRef entity, NotificationRegistration[] registrations);

        /// <summary>The registrations of each ancestor of the record.</summary>
        [OperationContract]
        EntityRegistrations[] ReadAncestorsRegistrations(DataObjectRef entity);
    }

    /// <summary>
    /// The notification service ("Notification").
    /// </summary>
    [ServiceContract]
    public interface INotificationService : INotificationRegistrationManager
    {
        [OperationContract]
        string[] GetAllEventNames();

        /// <summary>Tells the event to those registered for it on the record and its ancestors.</summary>
        [OperationContract]
        void Notify(string eventName, DataObjectRef entity, string detailedMessage);

        /// <summary>As <see cref="Notify(string, DataObjectRef, string)"/>, and also to <paramref name="recipients"/>.</summary>
        [OperationContract(Name = "NotifyRecipients")]
        void Notify(string eventName, DataObjectRef entity, string detailedMessage, NotificationTarget[] recipients);
    }
}
