/*
 * Keeps a tree of locations below a RootLocation and the instruments placed in it: create, read,
 * update, delete, move, child listing, duplicate-name checks, and searches by "Application" or
 * "Driver" metadata. Most of this goes to generic base-class helpers given delegates that turn
 * data-object exceptions into location- or instrument-specific ones. Lock, unlock and configure
 * confirmation each read the instrument, change fields, write it back through the data object
 * service and log an activity event. Live run status is not stored on the instrument; it sits in
 * an injected transient data manager keyed by instrument ref with a lifetime.
 */
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Filters;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.Security.Data;
using System;
using System.Linq;

namespace Agilent.CyvaVik.EntityServices.Service
{
    // Manages CRUD operations on locations and instruments.

    public class InstrumentManager : BaseEntityManager, IInstrumentManager
    {
        /// <summary>
        /// Per-instrument status with an expiry, kept apart from the persisted instrument data
        /// objects.
        /// </summary>
        private readonly ITransientDataManager<DataObjectRef, InstrumentStatus> _statusManager;

        public InstrumentManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions, ITransientDataManager<DataObjectRef, InstrumentStatus> statusManager)
            : base(services, doConverter, permissions)
        {
            _statusManager = statusManager;
        }

        #region Locations

        public DataObjectRef GetRootLocationRef()
        {
            return ReadRootRef<RootLocation>();
        }

        public DataObjectRef CreateLocation(Location prototype)
        {
            // Location is passed both as the created type and as a container type, with
            // RootLocation as the top, so locations nest under the root or under other locations.
            return GenericCreate<Location, Location, RootLocation>(prototype, RethrowLocationExceptions, RethrowLocationExceptions);
        }

        public Location ReadLocation(DataObjectRef locationRef)
        {
            // The root is read as RootLocation so the returned object keeps its root type. The
            // root ref is looked up again on every call.
            if (locationRef.Equals(GetRootLocationRef()))
            {
                return GenericRead<RootLocation>(locationRef, RethrowLocationExceptions);
            }
            else
            {
                return GenericRead<Location>(locationRef, RethrowLocationExceptions);
            }
        }

        public void UpdateLocation(Location location)
        {
            // The downcast makes GenericUpdate run with RootLocation as its type argument when the
            // root itself is updated.
            if (location is RootLocation)
            {
                GenericUpdate((RootLocation)location, RethrowLocationExceptions);
            }
            else
            {
                GenericUpdate(location, RethrowLocationExceptions);
            }
        }

        public void DeleteLocation(DataObjectRef locationRef)
        {
            // Deleting a location that still has children surfaces as LocationHasChildrenException
            // through the mapper.
            GenericDelete<Location>(locationRef, RethrowLocationExceptions);
        }

        #endregion Locations

        #region Instruments

        public DataObjectRef CreateInstrument(Instrument prototype)
        {
            // An instrument's container may be an ordinary Location or the RootLocation, and both
            // the location and the instrument mappers are supplied.
            return GenericCreate<Instrument, Location, RootLocation>(prototype, RethrowLocationExceptions, RethrowInstrumentExceptions);
        }

        public Instrument ReadInstrument(DataObjectRef instrumentRef)
        {
            return GenericRead<Instrument>(instrumentRef, RethrowInstrumentExceptions);
        }

        public Location[] ReadLocations(DataObjectRef[] locationRefs)
        {
            return GenericReadBatch<Location>(locationRefs, RethrowLocationExceptions);
        }

        public Instrument[] ReadInstruments(DataObjectRef[] instrumentRefs)
        {
            // Missing refs in the batch are reported as instrument exceptions through the mapper.
            return GenericReadBatch<Instrument>(instrumentRefs, RethrowInstrumentExceptions);
        }

        public void UpdateInstrument(Instrument instrument)
        {
            GenericUpdate(instrument, RethrowInstrumentExceptions);
            // A new ControllersCache object is built to invalidate the entry keyed by this
            // instrument. Invalidation happens only after the update returns without throwing.
            var cache = new ControllersCache();
            cache.InvalidateCache(instrument.Reference);
        }

        public void DeleteInstrument(DataObjectRef instrumentRef)
        {
            // If the delete throws, the cache entry is left as it was.
            GenericDelete<Instrument>(instrumentRef, RethrowInstrumentExceptions);
            var cache = new ControllersCache();
            cache.InvalidateCache(instrumentRef);
        }

        public void MoveInstrument(DataObjectRef instrumentRef, DataObjectRef locationRef)
        {
            // The destination may be the root or an ordinary location.
            GenericMove<Instrument, RootLocation, Location>(instrumentRef, locationRef, RethrowLocationExceptions, RethrowInstrumentExceptions);
        }

        public void MoveLocation(DataObjectRef locationRef, DataObjectRef parentGroupRef)
        {
            GenericMove<Location, RootLocation, Location>(locationRef, parentGroupRef, RethrowLocationExceptions, RethrowLocationExceptions);
        }

        public Location[] GetChildLocations(DataObjectRef locationRef)
        {
            // The ref may name the root or an ordinary location; an unknown ref becomes
            // LocationNotFoundException.
            return LoadChildrenEx<Location, RootLocation, Location>(locationRef, RethrowLocationExceptions);
        }

        public Instrument[] GetChildInstruments(DataObjectRef locationRef)
        {
            return LoadChildrenEx<Location, RootLocation, Instrument>(locationRef, RethrowLocationExceptions);
        }

        public InstrumentInfo[] GetChildInstrumentsInfo(DataObjectRef locationRef)
        {
            return LoadChildrenInfo<Location, RootLocation, InstrumentInfo>(locationRef, RethrowLocationExceptions);
        }

        public LocationInfo[] GetChildLocationsInfo(DataObjectRef locationRef)
        {
            return LoadChildrenInfo<Location, RootLocation, LocationInfo>(locationRef, RethrowLocationExceptions);
        }

        public bool IsDuplicateLocationName(DataObjectRef locationRef, string locationName)
        {
            // Only the children of the given location are compared, so the same name can exist
            // under another location.
            return IsDuplicateChildName<Location, RootLocation, Location>(locationRef, locationName, RethrowLocationExceptions);
        }

        public bool IsDuplicateInstrumentName(DataObjectRef locationRef, string instrumentName)
        {
            return IsDuplicateChildName<Location, RootLocation, Instrument>(locationRef, instrumentName, RethrowLocationExceptions);
        }

        public Instrument[] FindInstrumentsByApplication(DataObjectRef appRef)
        {
            // An unknown application throws here rather than yielding an empty result.
            if (!DoesSuchEntityExist<Application>(appRef))
                throw new ApplicationNotFoundException();

            // Matches instruments whose "Application" metadata equals the ref, then keeps only
            // those the caller may view.
            var pairs = SearchEntityByMetadata<Instrument>("Application", appRef);
            var accessibleObjects = FilterAccessibleObjects(pairs, Permissions.Instrument_View).ToArray();
            var dataObjects = Services.DataObjectService.GetDataObjectByRefBatch(accessibleObjects);
            return dataObjects.Select(o => DoConverter.ConvertFromDataObject<Instrument>(o)).ToArray();
        }

        public Instrument[] FindInstrumentsByDriver(DataObjectRef driverRef)
        {
            if (!DoesSuchEntityExist<InstrumentDriver>(driverRef))
                throw new InstrumentDriverNotFoundException();

            // Same pattern as the application search, keyed on "Driver" metadata.
            var pairs = SearchEntityByMetadata<Instrument>("Driver", driverRef);
            var accessibleObjects = FilterAccessibleObjects(pairs, Permissions.Instrument_View).ToArray();
            var dataObjects = Services.DataObjectService.GetDataObjectByRefBatch(accessibleObjects);
            return dataObjects.Select(o => DoConverter.ConvertFromDataObject<Instrument>(o)).ToArray();
        }

        public InstrumentInfo[] GetAllAvailableInstruments()
        {
            // The result depends on what the caller is allowed to see, not on where instruments
            // sit in the tree.
            return GetAllVisibleObjectsOfThisType<InstrumentInfo>();
        }

        public LocationInfo[] GetAllAvailableLocations()
        {
            return GetAllVisibleObjectsOfThisType<LocationInfo>();
        }

        public void LockInstrument(DataObjectRef instrumentRef)
        {
            // Instrument_Service is required. The write goes straight to the data object service
            // instead of GenericUpdate, so it gets no exception mapping and no ControllersCache
            // invalidation here.
            AuthManager.CheckPermissions(instrumentRef, Permissions.Instrument_Service);
            var instrument = ReadInstrument(instrumentRef);
            instrument.IsLocked = true;
            var dataObject = DoConverter.ConvertToDataObject(instrument);
            Services.DataObjectService.UpdataDataObject(dataObject);
            string messageShort = string.Format(ActivityLogMessages.Instrument.Locked, instrument.Name);
            // The same formatted text is passed for both message arguments.
            LogWriter.LogEvent(instrumentRef, ActivityLogMessages.Instrument.SubsystemName, messageShort, messageShort);
        }

        public void UnlockInstrument(DataObjectRef instrumentRef)
        {
            AuthManager.CheckPermissions(instrumentRef, Permissions.Instrument_Service);
            var instrument = ReadInstrument(instrumentRef);
            instrument.IsLocked = false;
            var dataObject = DoConverter.ConvertToDataObject(instrument);
            Services.DataObjectService.UpdataDataObject(dataObject);
            string messageShort = string.Format(ActivityLogMessages.Instrument.Unlocked, instrument.Name);
            LogWriter.LogEvent(instrumentRef, ActivityLogMessages.Instrument.SubsystemName, messageShort, messageShort);
        }

        public void ConfirmConfigure(DataObjectRef instrumentRef)
        {
            // Configuration needs Instrument_Edit and records the current UTC time and the session
            // user's domain and name.
            AuthManager.CheckPermissions(instrumentRef, Permissions.Instrument_Edit);
            var instrument = ReadInstrument(instrumentRef);
            instrument.Configured = true;
            instrument.LastConfigurationDate = DateTime.UtcNow;
            instrument.LastConfiguredBy = Services.Session.UserTicket.UserDomainAndName;
            var dataObject = DoConverter.ConvertToDataObject(instrument);
            Services.DataObjectService.UpdataDataObject(dataObject);
            string messageShort = string.Format(ActivityLogMessages.Instrument.Configured, instrument.Name);
            LogWriter.LogEvent(instrumentRef, ActivityLogMessages.Instrument.SubsystemName, messageShort, messageShort);
        }

        public void WriteInstrumentStatus(DataObjectRef instrumentRef, InstrumentStatus status, TimeSpan lifetime)
        {
            // Writing status needs only Instrument_View. The lifetime sets how long the entry
            // stays in the transient store.
            AuthManager.CheckPermissions(instrumentRef, Permissions.Instrument_View);
            _statusManager.WriteTransientData(instrumentRef, lifetime, status);
        }

        public InstrumentStatus ReadInstrumentStatus(DataObjectRef instrumentRef)
        {
            // Reading status does no permission check.
            return _statusManager.ReadTransientData(instrumentRef);
        }

        public void ClearInstrumentStatus(DataObjectRef instrumentRef)
        {
            AuthManager.CheckPermissions(instrumentRef, Permissions.Instrument_View);
            _statusManager.DeleteTransientData(instrumentRef);
        }

        public ShortInstrumentStatus[] GetShortInstrumentStatus(DataObjectRef[] ids)
        {
            // Results are matched to ids by index, so statuses[i] must belong to ids[i]. For
            // example, with three ids where the second has no status, the second result carries
            // only its InstrumentRef.
            var statuses = _statusManager.ReadTransientDataBatch(ids);
            var result = new ShortInstrumentStatus[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                result[i] = ConvertToShortStatus(ids[i], statuses[i]);
            }
            return result;
        }

        public string GetDebugStatusDump()
        {
            // Returns the transient store's own diagnostic text with no permission check.
            return _statusManager.GetDebugDump();
        }

        #endregion Instruments

        #region Private methods

        /// <summary>
        /// A null status yields an entry holding only the ref. User name and title are copied only
        /// when a current run exists.
        /// </summary>
        private static ShortInstrumentStatus ConvertToShortStatus(DataObjectRef id, InstrumentStatus status)
        {
            var sis = new ShortInstrumentStatus();
            sis.InstrumentRef = id;
            if (status != null)
            {
                sis.State = status.State;
                if (status.CurrentRun != null)
                {
                    sis.UserName = status.CurrentRun.UserName;
                    sis.Title = status.CurrentRun.Title;
                }
                if (status.RunStatus != null)
                {
                    sis.RunStatus = status.RunStatus;
                }
            }
            return sis;
        }

        /// <summary>
        /// Covers five cases, including invalid moves and deleting a location that has children;
        /// anything else propagates unchanged.
        /// </summary>
        private static void RethrowLocationExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (InvalidDataObjectMovementException ex)
            {
                throw new InvalidLocationMovementException(ex);
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new LocationNotFoundException(ex);
            }
            catch (DataObjectAlreadyExistsException ex)
            {
                throw new LocationAlreadyExistsException(ex);
            }
            catch (NullNotAllowedException ex)
            {
                throw new LocationNullNotAllowedException(ex);
            }
            catch (DataObjectHasChildrenException ex)
            {
                throw new LocationHasChildrenException(ex);
            }
        }

        /// <summary>
        /// Only three cases are mapped, so movement and has-children errors are not translated
        /// here.
        /// </summary>
        private static void RethrowInstrumentExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new InstrumentNotFoundException(ex);
            }
            catch (DataObjectAlreadyExistsException ex)
            {
                throw new InstrumentAlreadyExistsException(ex);
            }
            catch (NullNotAllowedException ex)
            {
                throw new InstrumentNullNotAllowedException(ex);
            }
        }

        #endregion Private methods
    }
}
