using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.Notification.Data
{
    /// <summary>
    /// An e-mail recipient.
    /// </summary>
    [DataContract]
    public class NotificationTarget
    {
        [DataMember] public string RecipientName { get; set; }
        [DataMember] public string Address { get; set; }
    }

    /// <summary>
    /// Whom to tell, with which message, when the event happens.
    /// </summary>
    [DataContract]
    public class NotificationRegistration
    {
        [DataMember] public string EventName { get; set; }
        [DataMember] public NotificationTarget[] Targets { get; set; }
        [DataMember] public string Message { get; set; }
    }

    /// <summary>
    /// The registrations of one record.
    /// </summary>
    [DataContract]
    public class EntityRegistrations
    {
        [DataMember] public DataObjectInfo Owner { get; set; }
        [DataMember] public NotificationRegistration[] Registrations { get; set; }
    }
}
