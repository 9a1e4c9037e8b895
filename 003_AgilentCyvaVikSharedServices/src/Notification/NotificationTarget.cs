/*
 * Abstract recipient with a settable Address; subclasses report their kind, and EmailTarget always
 * reports Email.
 */
using Agilent.CyvaVik.DataObjects.Data;
namespace Agilent.CyvaVik.SharedServices.Notification {
    public abstract class NotificationTarget {
        public string Address { get; set; }
        public abstract NotificationTargetType Type { get; }
    }


    public class EmailTarget : NotificationTarget {
        public EmailTarget(string emailAddress) {
            Address = emailAddress;
        }
        public override NotificationTargetType Type {
            get { return NotificationTargetType.Email; }
        }
    }
}
