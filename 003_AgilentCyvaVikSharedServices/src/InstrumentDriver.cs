/*
 * Wraps an instrument driver record identified by a unique key and optionally tied to one owning
 * application, with small and large icons stored as named attachments of the record. Public
 * constructors build unsaved drivers, and internal ones wrap records read from the service.
 * Create, Update and Delete call the service and reread or mark the entity, in the same way as the
 * controller entity.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.Diagnostics;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents identifying information about an instrument driver, optionally provided by a specific application.
    /// </summary>
    public sealed class InstrumentDriver : Entity
    {
        private const string SmallIconName = "smallicon";
        private const string LargeIconName = "largeicon";
        /// <summary>
        /// Instantiates an InstrumentDriver that can be used for all versions and is valid across all the applications.
        /// </summary>
        /// <param name="driverId"></param>
        /// <param name="name"></param>
        public InstrumentDriver(string driverId, string name)
        {
            // No application is set, so InstrumentController.InstalledDrivers treats this driver
            // as usable on every controller.
            UniqueKey = driverId;
            Name = name;
        }

        /// <summary>
        /// Instantiates an InstrumentDriver that can be used for all versions of a given application
        /// </summary>
        /// <param name="applicationOwner"></param>
        /// <param name="driverId"></param>
        /// <param name="name"></param>
        public InstrumentDriver(Application applicationOwner, string driverId, string name)
        {
            // The owner is stored only as its reference; a null owner leaves the driver
            // application-independent.
            Application = applicationOwner;
            UniqueKey = driverId;
            Name = name;
        }

        /// <summary>
        /// Wraps a driver record already read from the service.
        /// </summary>
        internal InstrumentDriver(Connection connection, EntityServices.Drivers.InstrumentDriver innerDriver)
            : base(connection, innerDriver)
        {
        }

        /// <summary>
        /// Creates the entity from a reference alone; the record is read from the service through
        /// LoadInnerData.
        /// </summary>
        internal InstrumentDriver(Connection connection, DataObjectRef objRef)
            : base(connection, objRef)
        {
        }

        protected override EntityServices.BaseObject LoadInnerData(DataObjectRef objRef)
        {
            return Manager.ReadInstrumentDriver(objRef);
        }

        internal new EntityServices.Drivers.InstrumentDriver InnerData
        {
            get { return (EntityServices.Drivers.InstrumentDriver)base.InnerData; }
            set { base.InnerData = value; }
        }

        /// <summary>
        /// Gets or sets the driver's ID, which is a globally unique string identifying the driver.
        /// The driver ID must be unique across vendors.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public string UniqueKey
        {
            get { return InnerData.UniqueKey; }
            // Private setter: the key can be set only through the public constructors.
            private set { InnerData.UniqueKey = value; }
        }

        /// <summary>
        /// Gets the application that provides the driver.
        /// The application has to be present in order to use the driver.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public Application Application
        {
            get
            {
                DataObjectRef reference = InnerData.Application;
                // A null or empty reference yields null; otherwise the application is resolved
                // through the connection on every read, so the connection must be set.
                return DataObjectRef.IsNullOrEmpty(reference) ? null : Connection.Applications[reference];
            }
            private set
            {
                InnerData.Application = value == null ? null : value.Reference;
            }
        }

        #region Icon properties
        /// <summary>
        /// Gets or sets the icon for this driver.
        /// </summary>
        /// <remarks>Stored as the smallicon attachment.</remarks>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public byte[] SmallIcon
        {
            get
            {
                byte[] data = null;
                // TryGet's success result is ignored; the getter returns whatever data holds after
                // the call.
                Attachments.TryGet(SmallIconName, out data);
                return data;
            }
            set
            {
                // Null removes the attachment instead of storing an empty one.
                if (value == null)
                {
                    Attachments.Remove(SmallIconName);
                }
                else
                {
                    Attachments.Set(SmallIconName, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the large icon for this driver.
        /// </summary>
        /// <remarks>Stored as the largeicon attachment.</remarks>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public byte[] LargeIcon
        {
            get
            {
                byte[] data = null;
                Attachments.TryGet(LargeIconName, out data);
                return data;
            }
            set
            {
                if (value == null)
                {
                    Attachments.Remove(LargeIconName);
                }
                else
                {
                    Attachments.Set(LargeIconName, value);
                }
            }
        }
        #endregion Icon properties

        #region CRUD
        public void Create(Connection connection)
        {
            State.Check(EntityState.New);
            Connection = connection;

            // Reads the created record back so service-assigned values replace the local copy.
            InnerData = Manager.ReadInstrumentDriver(Manager.CreateInstrumentDriver(InnerData));
        }

        public override void Update()
        {
            State.Check(EntityState.Loaded);

            Manager.UpdateInstrumentDriver(InnerData);
            // Rereads after writing so the local record matches the stored one.
            InnerData = Manager.ReadInstrumentDriver(Reference);
        }

        public void Delete()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // Marked deleted only after the service call returns; an exception leaves the state
            // unchanged.
            Manager.DeleteInstrumentDriver(Reference);
            State.Set(EntityState.Deleted);
        }
        #endregion

        protected override EntityServices.BaseObject LoadNewObject()
        {
            return new EntityServices.Drivers.InstrumentDriver();
        }

        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            // Driver activity is logged under the System subsystem, unlike controllers, which use
            // their own subsystem.
            get { return SharedServices.ActivityLogSubsystem.System; }
        }

        /// <summary>
        /// An equality comparer that only consider the unique ID of the entities.
        /// </summary>
        public static readonly IEqualityComparer<InstrumentDriver> IdComparer = new Comparer<InstrumentDriver>();

        internal override Security.Subsystem GetEntitySubsystem()
        {
            return Security.Subsystem.Instrument;
        }
    }
}
