/*
 * Wraps the root of the instrument location tree, and only accepts a server record of the root
 * location type: loading any other location throws ArgumentException. It also sends notifications
 * through the connection's notification client, always tagged with the root's own reference, and
 * lazily builds an EntityNotifications object for it. Update writes the data to the server and
 * then reads it back. Logging and security are filed under the instrument subsystems.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.SharedServices.Notification;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Root is special for initial loading
    /// </summary>
    public sealed class RootLocation : InstrumentLocationCollection, INotifyingEntity, ILoggable
    {
        #region Constructor & Destructor

        internal RootLocation(Connection connection, DataObjectRef rootRef)
            : base(connection, rootRef)
        { }
        
        internal RootLocation(Connection connection, EntityServices.Instruments.RootLocation innerLocation)
            : base(connection, innerLocation)
        { }

        #endregion

        /// <summary>
        /// Created on first access to Notifications and reused after that.
        /// </summary>
        private EntityNotifications _notifications;
        public EntityNotifications Notifications
        {
            get
            {
                if (this._notifications == null)
                {
                    this._notifications = new EntityNotifications(Connection, this);
                }
                return this._notifications;
            }
        }

        /// <summary>
        /// Sends to the default recipients only, with no extra targets.
        /// </summary>
        public void Notify(string eventName, string detailedMessage)
        {
            this.Connection.InnerConnection.NotificationClient.Notify(eventName, this.Reference, detailedMessage);
        }

        public void Notify(string eventName, string detailedMessage, NotificationTarget[] additionalRecipients)
        {
            // A null or empty array takes the same path as the two-argument overload, so no
            // recipient conversion is done.
            if (additionalRecipients == null || additionalRecipients.Length == 0)
            {
                this.Connection.InnerConnection.NotificationClient.Notify(eventName, this.Reference, detailedMessage);
            }
            else
            {
                // NotificationHelper turns the client-side targets into the recipient form the
                // server client expects.
                this.Connection.InnerConnection.NotificationClient.Notify(eventName, this.Reference, detailedMessage, new NotificationHelper(Connection, this).ToServerRecipients(additionalRecipients));
            }
        }
        #region Overrides of SharedServices.InstrumentLocation

        protected override EntityServices.BaseObject LoadInnerData(DataObjectRef objRef)
        {
            // The as-cast yields null for any location that is not the root type, which the check
            // below turns into an exception.
            var result = this.Manager.ReadLocation(objRef) as EntityServices.Instruments.RootLocation;
            if (result == null)
            {
                throw new ArgumentException("Does not matched with root location", "objRef");
            }
            return result;
        }

        /// <summary>
        /// The root has no parent location to take a printer from, so there is none to return.
        /// </summary>
        protected override Printer GetParentPrinter()
        {
            return null;
        }

        #region ILoggable interface
        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            // Location actions at the root are logged under instrument management.
            get { return ActivityLogSubsystem.InstrumentManagement; }
        }
        internal override Security.Subsystem GetEntitySubsystem()
        {
            // Security checks for the root location use the instrument subsystem.
            return Security.Subsystem.Instrument;
        }
        #endregion

        public override void Update()
        {
            this.State.Check(EntityState.Loaded);

            this.Manager.UpdateLocation(this.InnerData);

            // Read back so values set by the server during the update show up locally.
            this.InnerData = Manager.ReadLocation(this.Reference) as EntityServices.Instruments.RootLocation;
        }
        #endregion
    }
}
