/*
 * Wraps a lab-instrument controller PC record held by the central service and exposes its network
 * address, location, comment and remote-control flag as properties that read and write one inner
 * record. Attached instruments, their infos and the owning application are fetched on first access
 * and cached; installed drivers are fetched again on every read. Create, Update and Delete call
 * the service and then reread or mark the entity, and Create and Update first copy any edited
 * application set into the inner record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.Diagnostics;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// This class provides information and services for the work cell element, particularly configuration.
    /// A work cell element is an element in an active system together with the data it uses and produces.
    /// The work cell element acts as a target for configurations; it is not the configurations themselves.
    /// </summary>
    public sealed class InstrumentController : Entity
    {
        public InstrumentController()
        {
            // needed by entity finder
        }

        /// <summary>
        /// Wraps a controller record that was already read from the service, such as one returned
        /// by a search.
        /// </summary>
        internal InstrumentController(Connection connection, EntityServices.Controllers.InstrumentController innerController)
            : base(connection, innerController)
        {
        }

        /// <summary>
        /// Views the base inner record as a controller record; the cast throws InvalidCastException
        /// if the base holds another record type.
        /// </summary>
        internal new EntityServices.Controllers.InstrumentController InnerData
        {
            get { return (EntityServices.Controllers.InstrumentController)base.InnerData; }
            set { base.InnerData = value; }
        }

        #region Attached Instruments
        /// <summary>
        /// Null means not yet loaded; it is filled once and never refreshed, so later changes on
        /// the service are not seen by this instance.
        /// </summary>
        private IEnumerable<Instrument> _instruments = null;

        /// <summary>
        /// Gets the instruments attached to this controller.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public IEnumerable<Instrument> AttachedInstruments
        {
            get
            {
                if (_instruments == null)
                {
                    _instruments = LoadInstruments();
                }
                return _instruments;
            }
        }

        /// <summary>
        /// Reads the controller record for the given reference from the service.
        /// </summary>
        protected override EntityServices.BaseObject LoadInnerData(DataObjectRef objRef)
        {
            return Manager.ReadInstrumentController(objRef);
        }

        /// <summary>
        /// The service call runs once, but Select is deferred, so each enumeration of the result
        /// builds new Instrument wrappers with no location collection.
        /// </summary>
        private IEnumerable<Instrument> LoadInstruments()
        {
            EntityServices.Instruments.Instrument[] response = Manager.FindInstrumentsByController(Reference);
            return response.Select(i => new Instrument(Connection, null, i));
        }
        #endregion

        #region Attached Instrument Infos
        private IEnumerable<InstrumentInfo> _instrumentInfos = null;

        /// <summary>
        /// Gets the info's for the instruments attached to this controller.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public IEnumerable<InstrumentInfo> AllAttachedInstrumentInfos
        {
            get
            {
                if (_instrumentInfos == null)
                {
                    _instrumentInfos = LoadInstrumentInfos();
                }
                return _instrumentInfos;
            }
        }

        /// <summary>
        /// As with instruments, the array is fetched once and each enumeration creates fresh
        /// InstrumentInfo objects.
        /// </summary>
        private IEnumerable<InstrumentInfo> LoadInstrumentInfos()
        {
            EntityServices.Instruments.InstrumentInfo[] response = Manager.FindInstrumentInfosByController(Reference);
            return response.Select(i => new InstrumentInfo(i));
        }
        #endregion Attached Instrument Infos

        #region Instruments supported
        /// <summary>
        /// Returns the drivers that are for controlling any instrument or instruments of a specific model.
        /// </summary>
        /// <returns></returns>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ICollection<InstrumentDriver> InstalledDrivers
        {
            // Not cached: every read asks the service for all drivers. Drivers with no application
            // are always kept; an application-bound driver is kept only if its resolved
            // application is in InstalledApplications. Example: drivers A (no application), B
            // (application X) and C (application Y) on a controller owning X give A and B.
            get
            {
                EntityServices.Drivers.InstrumentDriver[] drivers = Manager.ReadAllInstrumentDrivers();
                var installedDrivers = new List<InstrumentDriver>();
                foreach (var driver in drivers)
                {
                    if (driver.Application == null)
                        installedDrivers.Add(new InstrumentDriver(Connection, driver));
                    else
                    {
                        var applicationDriver = new InstrumentDriver(Connection, driver);
                        // Contains uses the comparer the HashSet was built with in
                        // LoadApplications, not reference equality.
                        if (InstalledApplications.Contains(applicationDriver.Application))
                            installedDrivers.Add(applicationDriver);
                    }
                }
                return installedDrivers;
            }
        }

        private ICollection<Application> _applications = null;

        /// <summary>
        /// Return the identifying information of all the installed instrument control software that controls
        /// this instrument controller.
        /// </summary>
        /// <returns></returns>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ICollection<Application> InstalledApplications
        {
            get
            {
                // The cached set is mutable; edits to it are written to the record only by
                // SetApplication during Create or Update.
                return _applications ?? (_applications = LoadApplications());
            }
        }

        /// <summary>
        /// Retrieves the network location of the controller.
        /// </summary>
        /// <returns></returns>
        public NetworkLocation NetworkLocation
        {
            get
            {
                // A new object is built on each read, so changing the returned instance does not
                // touch the record; assign it back to this property.
                return new NetworkLocation(InnerData.HostName, InnerData.Address)
                {
                    Port = InnerData.Port
                };
            }
            set
            {
                if (value != null)
                {
                    InnerData.HostName = value.MachineName;
                    InnerData.Address = value.IPString;
                    InnerData.Port = value.Port;
                }
                else
                {
                    // A null location clears host name and address and resets the port to 0.
                    InnerData.HostName = null;
                    InnerData.Address = null;
                    InnerData.Port = 0;
                }

            }
        }

        /// <summary>
        /// Gets or sets the location of the instrument controller, e.g., the room number.
        /// </summary>
        public string Location
        {
            get { return InnerData.Location; }
            set { InnerData.Location = value; }
        }

        /// <summary>
        /// Gets or sets a comment for the instrument controller, which is typically displayed to users in GUIs.
        /// </summary>
        public string Comment
        {
            get { return InnerData.Comment; }
            set { InnerData.Comment = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the CyvaVik control software allows the controller to be controlled from elsewhere on the network.
        /// This overrides individual CanBeControlledRemotely settings.
        /// </summary>
        public bool CanBeControlledRemotely
        {
            get { return InnerData.CanBeControlledRemotely; }
            set { InnerData.CanBeControlledRemotely = value; }
        }

        #endregion Instruments supported

        #region CRUD
        public void Create(Connection connection)
        {
            // Create is meant only for an entity that has never been saved.
            State.Check(EntityState.New);
            Connection = connection;

            SetApplication();
            // The created record is read back so values set by the service replace the local copy.
            InnerData = Manager.ReadInstrumentController(Manager.CreateInstrumentController(InnerData));
        }

        public override void Update()
        {
            State.Check(EntityState.Loaded);

            // Applies any application edits before the record is sent.
            SetApplication();
            Manager.UpdateInstrumentController(InnerData);
            // Rereads by reference so the local record matches what the service stored.
            InnerData = Manager.ReadInstrumentController(Reference);
        }

        public void Delete()
        {
            // Allowed whether or not the record has been loaded yet.
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            Manager.DeleteInstrumentController(Reference);
            // If the service call throws, this line is not reached and the state stays unchanged.
            State.Set(EntityState.Deleted);
        }
        #endregion

        /// <summary>
        /// Returns a string representation of a ticket containing the information necessary to communicate with the instrument driver.
        /// </summary>
        /// <remarks>
        /// For internal use only.
        /// </remarks>
        public string GetTechnicalTicket()
        {
            // Returns the ticket the service produces for this controller's reference, as text.
            return Manager.GetTechnicalTicket(this.Reference).ToString();
        }

        #region BootP Records
        BootPRecords  _bootPRecords = null;
        public BootPRecords BootPRecords
        {
            get
            {
                // Created on first access and bound to this controller.
                return _bootPRecords ?? (_bootPRecords = new BootPRecords(this));
            }
        }
        #endregion BootP Records

        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            get { return SharedServices.ActivityLogSubsystem.InstrumentController; }
        }

        protected override EntityServices.BaseObject LoadNewObject()
        {
            // Supplies the empty inner record used by a new, unsaved controller.
            return new EntityServices.Controllers.InstrumentController();
        }

        /// <summary>
        /// Runs only if InstalledApplications was read; otherwise the record's application
        /// reference is left as it is. A controller may have at most one application: two or more
        /// throw, none clears the reference, one stores its reference.
        /// </summary>
        private void SetApplication()
        {
            if (_applications != null)
            {
                if (_applications.Count() > 1)
                {
                    throw new NotSupportedException("You cannot assign more than one application for an instrument controller");
                }
                else if (_applications.Count() == 0)
                {
                    InnerData.Application = null;
                }
                else
                {
                    InnerData.Application = _applications.Single().Reference;
                }
            }
        }

        /// <summary>
        /// Returns an empty set when the record has no application reference; otherwise a set
        /// holding the one application looked up from the connection.
        /// </summary>
        private ICollection<Application> LoadApplications()
        {
            if (DataObjectRef.IsNullOrEmpty(InnerData.Application))
            {
                return new HashSet<Application>(Application.KeyComparer);
            }

            Application app = Connection.Applications[InnerData.Application];

            return new HashSet<Application>(Application.KeyComparer)
            {
                app
            };
        }

        /// <summary>
        /// An equality comparer that only consider the unique ID of the entities.
        /// </summary>
        public static readonly IEqualityComparer<InstrumentController> IdComparer = new Comparer<InstrumentController>();

        /// <summary>
        /// Controllers share the Instrument security subsystem with drivers.
        /// </summary>
        internal override Security.Subsystem GetEntitySubsystem()
        {
            return Security.Subsystem.Instrument;
        }
    }
}
