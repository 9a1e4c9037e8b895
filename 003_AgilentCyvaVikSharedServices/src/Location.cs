/*
 * Wraps a stored instrument location as a client entity inside a tree of locations that starts at
 * a root. Records are read, created, updated, moved and deleted through Manager calls, and after
 * each write the record is read back so InnerData matches what the server stored. The parent is
 * found lazily from InnerData.ParentRef: it is a RootLocation when that reference equals the
 * connection's root reference, and another Location otherwise. Each operation first checks State
 * against the states it allows: Create needs New, Update needs Loaded, and move, delete and parent
 * lookup accept NotLoaded or Loaded. Notifications go through the connection's notification
 * client, keyed by the location's Id.
 */
using System;
using System.Collections.Generic;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.SharedServices.Notification;
using BaseObject = Agilent.CyvaVik.EntityServices.BaseObject;

namespace Agilent.CyvaVik.SharedServices
{
    public sealed class Location : InstrumentLocationCollection, INotifyingEntity, ILoggable
    {
        #region Fields

        /// <summary>
        /// One shared comparer instance for collections of locations; how it compares is defined by
        /// Comparer&lt;Location&gt;.
        /// </summary>
        public static readonly System.Collections.Generic.IEqualityComparer<Location> IdComparer = new Comparer<Location>();

        /// <summary>
        /// Cached parent, null until the parent-taking constructor, Create or AssignTo sets it, or
        /// until Parent resolves it from ParentRef.
        /// </summary>
        private InstrumentLocationCollection _parent;
        /// <summary>
        /// Created on first access to Notifications and then reused for the life of this instance.
        /// </summary>
        private EntityNotifications _notifications;

        #endregion

        #region Constructors

        /// <summary>
        /// Used for a location that is not stored yet; Create later requires the New state before
        /// it persists it.
        /// </summary>
        public Location()
            : base()
        {
        }

        /// <summary>
        /// Instantiates a <see cref="Location"/> object from <em>innerLocation</em> located under <em>parent</em>
        /// </summary>
        internal Location(Connection connection, InstrumentLocationCollection parent, EntityServices.Instruments.Location innerLocation)
            : base(connection, innerLocation)
        {
            // The caller already knows the parent, so Parent can return it without building one
            // from ParentRef.
            _parent = parent;
        }

        /// <summary>
        /// Instantiates a <see cref="Location"/> object, and then gets the corresponding data from the get data 
        /// service with the location's DataObjectRef as its parameter
        /// </summary>
        internal Location(Connection connection, DataObjectRef objRef)
            : base(connection, objRef)
        {
        }

        #endregion

        /// <summary>
        /// Gets the current location's data based on the given DataObjectRef
        /// </summary>
        /// 
        /// <returns>
        /// The location's data based on the DataObjectRef
        /// </returns>
        protected override BaseObject LoadInnerData(DataObjectRef objRef)
        {
            // Also called by AssignTo to reload the record after a move, so both paths read
            // through ReadLocation.
            return Manager.ReadLocation(objRef);
        }

        /// <summary>
        /// Gets uniquekey of the object as an identifier of the object in groups
        /// </summary>
        /// <value>
        /// Unique key is DataObjectRef.Id as string
        /// </value>
        /// <remarks>
        /// This parameter exists because some entities do not reference to the same object from different parents,
        /// so the DataObjectRef.Id is NOT an unique identifier in groups of such entities
        /// </remarks>
        public string UniqueKey
        {
            get { return Id.ToString(); }
        }

        /// <summary>
        /// Gets the parent of the location instance
        /// </summary>
        /// 
        /// <value>
        /// The parent of the location instance
        /// </value>
        /// 
        /// <remarks>
        /// The default value is the location's root location
        /// </remarks>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public InstrumentLocationCollection Parent
        {
            get
            {
                // New and Deleted are not in the allowed set, so an unsaved or deleted location
                // cannot resolve its parent.
                State.Check(EntityState.NotLoaded | EntityState.Loaded);
                // Resolved once and then cached; AssignTo and Create overwrite the cache, so it
                // follows moves made through this instance.
                if (this._parent == null)
                    this._parent = LoadParent();
                return _parent;
            }
        }

        /// <summary>
        /// Loads the parent of the location.
        /// </summary>
        /// 
        /// <returns>
        /// Returns an InstrumentLocationCollection object
        /// </returns>
        private InstrumentLocationCollection LoadParent()
        {
            // The type depends on the reference: a location directly under the root has ParentRef
            // equal to Root.Reference and gets a RootLocation, while one nested under another
            // location gets a Location built from ParentRef.
            if (Connection.Instruments.Root.Reference.Equals(InnerData.ParentRef))
                return new RootLocation(Connection, InnerData.ParentRef);
            return new Location(Connection, InnerData.ParentRef);
        }

        /// <summary>
        /// Assigns a location to a given parent
        /// </summary>
        /// <param name="parent">
        /// The parent to be assigned to
        /// </param>
        public void AssignTo(InstrumentLocationCollection parent)
        {
            // Null is rejected before the state check or any server call, so a bad argument leaves
            // nothing changed.
            if (parent == null)
                throw new ArgumentNullException("parent");
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // The target is identified only by its Id, wrapped in a new DataObjectRef.
            Manager.MoveLocation(Reference, new DataObjectRef(parent.Id));
            // The record is read back so InnerData carries the new ParentRef along with any other
            // server-side changes.
            InnerData = (EntityServices.Instruments.Location)LoadInnerData(Reference);
            // The given parent is cached instead of being rebuilt from the reloaded ParentRef.
            _parent = parent;
            // The location now sits under a different parent, so security info held for its old
            // position is dropped.
            InvalidateSecurityInfo();
        }

        #region Operations

        /// <summary>
        /// Create a location in a given parent location
        /// </summary>
        /// 
        /// <param name="connection">
        /// Connection to a database
        /// </param>
        /// 
        /// <param name="parent">
        /// The parent location which a new location will be created inside.
        /// </param>
        public void Create(Connection connection, InstrumentLocationCollection parent)
        {
            // Only a New entity can be created; a loaded or deleted one is refused here.
            State.Check(EntityState.New);

            // Set first, because a location made with the parameterless constructor has no
            // connection yet.
            this.Connection = connection;

            // The parent link is written into the record before it is sent, so the server creates
            // the location under parent.
            InnerData.ParentRef = new DataObjectRef(parent.Id);
            // CreateLocation returns the new record's reference, which is read at once so
            // InnerData holds the stored values, such as the assigned Id.
            InnerData = Manager.ReadLocation(Manager.CreateLocation(InnerData));
            _parent = parent;
        }

        /// <summary>
        /// Updates a location
        /// </summary>
        public override void Update()
        {
            // NotLoaded is not accepted, so the record must already have been read before its
            // changes can be written.
            State.Check(EntityState.Loaded);

            Manager.UpdateLocation(InnerData);
            // Read back after the write so InnerData reflects what the server actually stored.
            InnerData = Manager.ReadLocation(Reference);
        }
        
        /// <summary>
        /// Deletes a location
        /// </summary>
        public void Delete()
        {
            // A location whose data was never loaded can still be deleted, since only its
            // Reference is needed.
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            Manager.DeleteLocation(Reference);
            // The state is marked Deleted only after DeleteLocation returns; if that call throws,
            // the state is left as it was.
            State.Set(EntityState.Deleted);
        }
        
        #endregion

        #region Notifications

        /// <summary>
        /// Gets a container object with all possible notification operations for the current entity.
        /// </summary>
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
        /// Sends a notification with the specified event name and detailed message
        /// </summary>
        /// <param name="eventName">Event name</param>
        /// <param name="detailedMessage">Detailed message</param>
        public void Notify(string eventName, string detailedMessage)
        {
            Connection.InnerConnection.NotificationClient.Notify(eventName, new DataObjectRef(this.Id), detailedMessage);
        }

        /// <summary>
        /// Sends a notification with the specified event name and detailed message to additionally specified recipients.
        /// </summary>
        /// <param name="eventName">Event name</param>
        /// <param name="detailedMessage">Detailed message</param>
        /// <param name="additionalRecipients">A set of additionally specified recipients of the notification.</param>
        public void Notify(string eventName, string detailedMessage, NotificationTarget[] additionalRecipients)
        {
            // A null or empty recipient array falls back to the plain notification, so no
            // recipient conversion is done.
            if (additionalRecipients == null ||
                additionalRecipients.Length == 0)
            {
                Connection.InnerConnection.NotificationClient.Notify(eventName, new DataObjectRef(this.Id), detailedMessage);
            }
            else
            {
                // NotificationHelper converts the client-side targets into the recipient form the
                // server call accepts.
                Connection.InnerConnection.NotificationClient.Notify(eventName, new DataObjectRef(this.Id), detailedMessage,
                    (new NotificationHelper(Connection, this)).ToServerRecipients(additionalRecipients));
            }
        }

        #endregion  // Notifications

        #region ILoggable implementation

        /// <summary>
        /// Get parent printer properties
        /// </summary>
        protected override Printer GetParentPrinter()
        {
            // Reading Parent here may resolve and cache the parent, and it runs Parent's state
            // check.
            return Parent.Printer;
        }

        /// <summary>
        /// Initializes Location.InnerData with an empty value.
        /// </summary>
        /// <returns>
        /// Location.InnerData
        /// </returns>
        protected override BaseObject LoadNewObject()
        {
            // Empty record used as InnerData for a location built with the parameterless
            // constructor.
            return new EntityServices.Instruments.Location();
        }

        /// <summary>
        /// Activity log entries for locations are filed under instrument management.
        /// </summary>
        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            get { return ActivityLogSubsystem.InstrumentManagement; }
        }

        #endregion

        /// <summary>
        /// Security lookups for locations use the Instrument subsystem.
        /// </summary>
        internal override Agilent.CyvaVik.SharedServices.Security.Subsystem GetEntitySubsystem()
        {
            return Security.Subsystem.Instrument;
        }
    }
}
