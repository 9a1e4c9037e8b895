/*
 * Wraps a server-side instrument data object as an entity that reads its fields from InnerData and
 * lazily builds related wrappers (parent location, status, driver, controller, notifications),
 * caching each in a field. Operations that change the instrument on the server (create, update,
 * move, configure confirmation, lock, unlock) call Manager and then re-read InnerData, so local
 * properties reflect the server's result. Most operations first check the entity's State, so they
 * fail for the wrong life-cycle stage, such as after Delete. Setters for driver, controller and
 * owner contact information record the old and new values through LogChange before applying the
 * change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.SharedServices.Notification;
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.SharedServices
{
    public sealed class Instrument : Entity, INotifyingEntity, ILoggable
    {
        /// <summary>
        /// Attribute key under which the owner contact text is kept in Attributes rather than in a
        /// dedicated InnerData field.
        /// </summary>
        private const string OwnerContactInformationKey = "OwnerContactInformation";

        /// <summary>
        /// Cached parent location; filled by the constructor, Create or AssignTo, or on first read
        /// of Parent.
        /// </summary>
        private InstrumentLocationCollection _parent;
        private InstrumentController _controller;
        /// <summary>
        /// Only read when there is no Connection, so a new, unsaved instrument can still return the
        /// application given to the setter.
        /// </summary>
        private Application _application;
        private InstrumentDriver _driver;
        private EntityNotifications _notifications;
        private InstrumentStatus _status;

        public static readonly IEqualityComparer<Instrument> IdComparer = new Comparer<Instrument>();

        public Instrument()
        {
        }

        /// <summary>
        /// A null parent is allowed; Parent then resolves it from InnerData.ParentRef on first
        /// access.
        /// </summary>
        internal Instrument(Connection connection, InstrumentLocationCollection parent, Agilent.CyvaVik.EntityServices.Instruments.Instrument innerInstrument)
            : base(connection, innerInstrument)
        {
            _parent = parent;
        }

        internal Agilent.CyvaVik.EntityServices.Instruments.Instrument InnerData
        {
            // The cast throws InvalidCastException if the base holds a different data type.
            get { return (Agilent.CyvaVik.EntityServices.Instruments.Instrument)base.InnerData; }
            set { base.InnerData = value; }
        }

        public string UniqueKey
        {
            get { return Id.ToString(); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InstrumentLocationCollection Parent
        {
            get
            {
                // A new or deleted instrument cannot resolve its parent.
                State.Check(EntityState.NotLoaded | EntityState.Loaded);
                if (_parent == null)
                {
                    _parent = LoadParent();
                }
                return _parent;
            }
        }

        private InstrumentLocationCollection LoadParent()
        {
            // The root location is recognised by reference equality with the connection's root,
            // and is wrapped as RootLocation; any other parent becomes a plain Location.
            if (Connection.Instruments.Root.Reference.Equals(InnerData.ParentRef))
            {
                return new RootLocation(Connection, InnerData.ParentRef);
            }
            else
            {
                return new Location(Connection, InnerData.ParentRef);
            }
        }

        protected override BaseObject LoadInnerData(DataObjectRef objRef)
        {
            return Manager.ReadInstrument(objRef);
        }

        public void AssignTo(InstrumentLocationCollection parent)
        {
            if (parent == null) { throw new ArgumentNullException("parent"); }
            State.Check(EntityState.NotLoaded | EntityState.Loaded);

            // The server move comes first; the re-read then picks up the new ParentRef before the
            // cached parent is replaced, and the cached security information is invalidated last.
            Manager.MoveInstrument(Reference, parent.Reference);
            InnerData = (Agilent.CyvaVik.EntityServices.Instruments.Instrument) LoadInnerData(Reference);
            _parent = parent;
            InvalidateSecurityInfo();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InstrumentStatus Status
        {
            get
            {
                if (_status == null)
                {
                    _status = new InstrumentStatus(this);
                }
                return _status;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Application Application
        {
            get
            {
                // An empty application reference returns null in every state.
                var appRef = InnerData.Application;
                if (DataObjectRef.IsNullOrEmpty(appRef))
                {
                    return null;
                }

                if (Connection != null)
                {
                    return Connection.Applications[appRef];
                }
                else
                {
                    // Without a connection, only a New instrument may return the locally held
                    // application; other states fail the check.
                    State.Check(EntityState.New);
                    return _application;
                }
            }
            set
            {
                // Both the reference and the object are kept, so the value works before and after
                // the instrument has a connection.
                InnerData.Application = (value == null) ? null : value.Reference;
                _application = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InstrumentDriver Driver
        {
            get
            {
                State.Check(EntityState.New | EntityState.Loaded);
                // An empty driver reference leaves the driver null; the wrapper is built once and
                // then reused.
                if (_driver == null && !DataObjectRef.IsNullOrEmpty(InnerData.Driver))
                {
                    _driver = new InstrumentDriver(Connection, InnerData.Driver);
                }
                return _driver;
            }
            set
            {
                // Reads through the getter, which may load the driver first; a missing driver is
                // logged as an empty string, so clearing driver "A" logs "A" to "".
                string oldDriver = Driver == null ? string.Empty : Driver.Name;
                string newDriver = value == null ? string.Empty : value.Name;
                LogChange(ActivityLogMessages.InstrumentDriverParameter, oldDriver, newDriver);

                _driver = value;
                InnerData.Driver = (_driver == null) ? null : _driver.Reference;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InstrumentController Controller
        {
            get
            {
                State.Check(EntityState.New | EntityState.Loaded);
                // Built once from the stored controller reference; stays null while that reference
                // is empty.
                if (_controller == null)
                {
                    _controller = LoadController();
                }
                return _controller;
            }
            set
            {
                // Same pattern as Driver: the current controller may be loaded just to log its
                // name before it is replaced.
                string oldController = Controller == null ? string.Empty : Controller.Name;
                string newController = value == null ? string.Empty : value.Name;
                LogChange(ActivityLogMessages.InstrumentControllerParameter, oldController, newController);

                _controller = value;
                InnerData.InstrumentController = (_controller == null) ? null : _controller.Reference;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string OwnerContactInformation
        {
            // Returns null when the attribute has never been set.
            get { return Attributes.GetWithDefault<string>(OwnerContactInformationKey, null); }
            set
            {
                // Null is turned into an empty string only for the log entry; Attributes still
                // receives the caller's value, null included.
                string oldValue = OwnerContactInformation ?? string.Empty;
                string newValue = value ?? string.Empty;
                LogChange(ActivityLogMessages.InstrumentContactInformationParameter, oldValue, newValue);

                Attributes.Set(OwnerContactInformationKey, value);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Printer Printer
        {
            get
            {
                var printerRef = InnerData.Printer;
                // The instrument's own printer wins; otherwise the parent location's printer is
                // returned, which goes through Parent and its state check.
                if (!DataObjectRef.IsNullOrEmpty(printerRef))
                {
                    return Connection.Printers.Get(printerRef.Id);
                }
                return Parent.Printer;
            }
            set { InnerData.Printer = (value == null) ? null : value.Reference; }
        }

        public void ConfirmConfigure()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // The re-read afterwards refreshes Configured, LastConfiguredBy and
            // LastConfigurationTimeUtc.
            Manager.ConfirmConfigure(Reference);
            InnerData = Manager.ReadInstrument(Reference);
        }

        public bool Configured
        {
            get { return InnerData.Configured; }
        }

        public UserInfo LastConfiguredBy
        {
            get
            {
                string user = InnerData.LastConfiguredBy;
                // A null or empty user name yields null rather than a UserInfo.
                return String.IsNullOrEmpty(user) ? null : new UserInfo(user);
            }
        }

        public DateTime? LastConfigurationTimeUtc
        {
            get
            {
                DateTime? configurationDate = InnerData.LastConfigurationDate;
                return configurationDate == null ? null : new DateTime?(configurationDate.Value);
            }
        }

        // Create
        public void Create(Connection connection, InstrumentLocationCollection parent)
        {
            // Only a New instance can be created; parent must be non-null, since its Reference is
            // read.
            State.Check(EntityState.New);

            // Connection is set before Manager is used, and the parent reference is written into
            // InnerData before that data is sent.
            Connection = connection;
            InnerData.ParentRef = parent.Reference;
            // The create call returns a reference, which is read back so InnerData holds the
            // stored record.
            InnerData = Manager.ReadInstrument(Manager.CreateInstrument(InnerData));
            _parent = parent;
        }

        // Update
        public override void Update()
        {
            // Unlike most operations, Update requires the data to be already Loaded.
            State.Check(EntityState.Loaded);
            Manager.UpdateInstrument(InnerData);
            InnerData = Manager.ReadInstrument(Reference);
        }

        // Delete
        public void Delete()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            Manager.DeleteInstrument(Reference);
            // Marking the entity Deleted makes later checks for NotLoaded or Loaded fail.
            State.Set(EntityState.Deleted);
        }

        public void Lock()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            Manager.LockInstrument(Reference);
            // Re-reading updates IsLocked to the server's state.
            InnerData = Manager.ReadInstrument(Reference);
        }

        public void Unlock()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);

            Manager.UnlockInstrument(Reference);
            InnerData = Manager.ReadInstrument(Reference);
        }

        public bool IsLocked
        {
            get { return InnerData.IsLocked; }
        }

        public EntityNotifications Notifications
        {
            get
            {
                if (_notifications == null)
                {
                    // Created once per instance and reused.
                    _notifications = new EntityNotifications(Connection, this);
                }
                return _notifications;
            }
        }

        public void Notify(string eventName, string detailedMessage)
        {
            // The instrument is identified to the notification client by a reference built from
            // its Id.
            Connection.InnerConnection.NotificationClient.Notify(eventName, new DataObjectRef(Id), detailedMessage);
        }

        public void Notify(string eventName, string detailedMessage, NotificationTarget[] additionalRecipients)
        {
            // A null or empty recipient list falls back to the plain notification, so both
            // overloads send the same message in that case.
            if (additionalRecipients == null || additionalRecipients.Length == 0)
            {
                Connection.InnerConnection.NotificationClient.Notify(eventName, new DataObjectRef(Id), detailedMessage);
            }
            else
            {
                NotificationHelper helper = new NotificationHelper(Connection, this);
                // Caller-supplied targets are translated into the server's recipient form before
                // sending.
                var recipients = helper.ToServerRecipients(additionalRecipients);
                Connection.InnerConnection.NotificationClient.Notify(eventName, new DataObjectRef(Id), detailedMessage, recipients);
            }
        }

        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            get { return ActivityLogSubsystem.Instrument; }
        }

        private InstrumentController LoadController()
        {
            // An empty reference means no controller, so nothing is read from the server.
            if (DataObjectRef.IsNullOrEmpty(InnerData.InstrumentController)) { return null; }

            var controller = InstrumentControllerManager.ReadInstrumentController(InnerData.InstrumentController);
            return new InstrumentController(Connection, controller);
        }

        private IInstrumentControllerManager InstrumentControllerManager
        {
            // Both manager properties return the same EntityClient object, seen through different
            // interfaces.
            get { return this.Connection.InnerConnection.EntityClient; }
        }

        private EntityServices.Drivers.IInstrumentDriverManager InstrumentDriverManager
        {
            get { return this.Connection.InnerConnection.EntityClient; }
        }

        protected override BaseObject LoadNewObject()
        {
            // Supplies the empty inner data used by instances built with the public constructor.
            return new Agilent.CyvaVik.EntityServices.Instruments.Instrument();
        }

        internal override Security.Subsystem GetEntitySubsystem()
        {
            return Security.Subsystem.Instrument;
        }
    }
}
