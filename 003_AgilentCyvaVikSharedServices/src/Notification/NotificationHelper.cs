/*
 * Converts client-side notification targets into the server's NotificationTarget data objects.
 * Each result copies only Address and sets RecipientName to an empty string, so the target type is
 * not carried over. A null or empty input yields an empty array rather than null, and the output
 * keeps the input order and length.
 */
using System.Xml.Serialization;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Notification;
using System.ServiceModel;
using Agilent.CyvaVik.Notification.Data;
namespace Agilent.CyvaVik.SharedServices.Notification {
    internal class NotificationHelper {
        private readonly Connection _connection;
        private readonly ISecureEntity _entity;

        internal NotificationHelper(Connection connection, ISecureEntity entity) {
            _connection = connection;
            _entity = entity;
        }

        internal Agilent.CyvaVik.Notification.Data.NotificationTarget[] ToServerRecipients(NotificationTarget[] recipients) {
            Agilent.CyvaVik.Notification.Data.NotificationTarget[] recipR;
            // Callers always get an array back: for example, null gives a zero-length array.
            if (recipients == null || recipients.Length == 0) {
                recipR = new Agilent.CyvaVik.Notification.Data.NotificationTarget[0];
            } else {
                recipR = new Agilent.CyvaVik.Notification.Data.NotificationTarget[recipients.Length];
                int i = 0;
                foreach (NotificationTarget r in recipients) {
                    recipR[i] = new Agilent.CyvaVik.Notification.Data.NotificationTarget();
                    recipR[i].RecipientName = string.Empty;
                    recipR[i].Address=r.Address;
                    i++;
                }

            }
            return recipR;
        }
    }
}
