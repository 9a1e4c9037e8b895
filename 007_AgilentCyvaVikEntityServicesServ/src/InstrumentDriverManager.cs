/*
 * Manages instrument driver records. Create, read, update and delete go through the inherited
 * generic helpers with RethrowDriverExceptions, and ReadAllInstrumentDrivers loads every child of
 * the drivers root. FindInstrumentDriver works differently. It searches by the "driver" metadata
 * value, then tells generic drivers from application-specific ones by whether they carry
 * "application" metadata. One driver key can therefore map to a single generic record or to
 * several records, each tied to a different application.
 */
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.Security.Data;
using System;
using System.Linq;

namespace Agilent.CyvaVik.EntityServices.Service
{
    /// <summary>Provides management operations for instrument driver entities.</summary>
    public class InstrumentDriverManager : BaseEntityManager, IInstrumentDriverManager
    {
        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="services">Underlying services.</param>
        /// <param name="doConverter">DataObject converter.</param>
        /// <param name="permissions">Well known permission.</param>
        public InstrumentDriverManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
            : base(services, doConverter, permissions)
        {
        }

        /// <summary>
        /// The drivers root is read first and passed as the parent whose children are loaded.
        /// </summary>
        public InstrumentDriver[] ReadAllInstrumentDrivers()
        {
            return LoadChildren<DriversRoot, InstrumentDriver>(ReadRoot<DriversRoot>());
        }

        /// <summary>
        /// Returns the driver whose "driver" metadata equals driverUniqueKey. When applicationRef
        /// is null or empty it picks the generic variant; otherwise it picks the variant whose
        /// "application" metadata points at applicationRef. Unlike the create, read, update and
        /// delete methods, it does not use the rethrow wrapper, so data-layer exceptions raised
        /// while loading propagate unmapped.
        /// </summary>
        public InstrumentDriver FindInstrumentDriver(string driverUniqueKey, DataObjectRef applicationRef)
        {
            // search for driver DOs
            var driversRefs = SearchEntityByMetadata<InstrumentDriver>("driver", driverUniqueKey);
            // No record carries this key at all, so both branches below can rely on at least one
            // reference.
            if (driversRefs.Length == 0)
                throw new InstrumentDriverNotFoundException();

            DataObject driverDO = null;
            // Example for the generic branch: if the search returns one reference whose record has
            // no "application" metadata, that record is converted and returned. If it returns two
            // references, this branch throws even when one of them is generic. A single reference
            // whose record carries "application" metadata is rejected as well.
            if (DataObjectRef.IsNullOrEmpty(applicationRef))
            {
                // generic driver case, should have one result and no application-specific metadata
                if (driversRefs.Length != 1)
                    throw new InstrumentDriverNotFoundException("found more then one instrument driver, should be application specific");
                // The full record is loaded because the metadata test below needs it, not just the
                // reference.
                driverDO = Services.DataObjectService.GetDataObjectByRef(driversRefs[0]);
                if(driverDO.Metadata.Any(item => item.Name == "application"))
                    throw new InstrumentDriverNotFoundException("found application specific instrument driver");
                return DoConverter.ConvertFromDataObject<InstrumentDriver>(driverDO);
            }

            // application-specific, find item
            var results = driversRefs.Select(item => Services.DataObjectService.GetDataObjectByRef(item));
            // SingleOrDefault enumerates the lazy Select, so every found reference gets loaded,
            // and metadata references are compared with object.Equals. Example: references d1 and
            // d2 carry application metadata A and B, and applicationRef A returns d1. A generic
            // driver never matches here. If two records point at the same application,
            // SingleOrDefault throws InvalidOperationException rather than the not-found
            // exception.
            driverDO = results.SingleOrDefault(driver => driver.Metadata.Any(meta => meta.Name == "application" && object.Equals(applicationRef, meta.ObjectRef)));
            if (driverDO == null)
                throw new InstrumentDriverNotFoundException();

           return DoConverter.ConvertFromDataObject<InstrumentDriver>(driverDO);
        }

       

        /// <summary>Creates a new instrument driver.</summary>
        /// <param name="prototype">Instrument driver prototype..</param>
        /// <returns>Instrument driver reference.</returns>
        /// <exception cref="ArgumentException"><em>prototype</em> has an already initialized <see cref="Entity.Ref">reference</see>
        /// or the <see cref="InstrumentDriver.UniqueKey">unique key</see> is empty.</exception>
        /// <exception cref="ArgumentNullException"><em>prototype</em> is null.</exception>
        /// <exception cref="InstrumentDriverAlreadyExistsException">An instrument driver with this <see cref="InstrumentDriver.UniqueKey">unique key</see> already exists.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to create the instrument driver.</exception>
        public DataObjectRef CreateInstrumentDriver(InstrumentDriver prototype)
        {
            // The driver is created under DriversRoot, the same root that ReadAllInstrumentDrivers
            // loads children from.
            return GenericCreateUnderRoot<InstrumentDriver, DriversRoot>(prototype, RethrowDriverExceptions);
        }

        /// <summary>Reads an instrument driver by reference.</summary>
        /// <param name="driverRef">Instrument driver reference.</param>
        /// <returns>Instrument driver.</returns>
        /// <exception cref="ArgumentException">Reference is empty.</exception>
        /// <exception cref="ArgumentNullException">Reference is null.</exception>
        /// <exception cref="InstrumentDriverNotFoundException">Instrument driver does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to read the instrument driver.</exception>
        public InstrumentDriver ReadInstrumentDriver(DataObjectRef driverRef)
        {
            return GenericRead<InstrumentDriver>(driverRef, RethrowDriverExceptions);
        }

        /// <summary>Updates an existing instrument driver.</summary>
        /// <param name="driver">Instrument driver.</param>
        /// <exception cref="ArgumentException"><em>driver</em> has an un-initialized <see cref="Entity.Ref">reference</see>.</exception>
        /// <exception cref="ArgumentNullException"><em>driver</em> is null.</exception>
        /// <exception cref="InstrumentDriverNotFoundException">Instrument driver does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to update the instrument driver.</exception>
        public void UpdateInstrumentDriver(InstrumentDriver driver)
        {
            GenericUpdate(driver, RethrowDriverExceptions);
        }

        /// <summary>Deletes an instrument driver by reference.</summary>
        /// <param name="driverRef">Instrument driver reference.</param>
        /// <exception cref="ArgumentException">Reference is empty.</exception>
        /// <exception cref="ArgumentNullException">Reference is null.</exception>
        /// <exception cref="InstrumentDriverNotFoundException">Instrument driver does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to delete the instrument driver.</exception>
        public void DeleteInstrumentDriver(DataObjectRef driverRef)
        {
            GenericDelete<InstrumentDriver>(driverRef, RethrowDriverExceptions);
        }

        /// <summary>
        /// Turns the three data-layer exceptions into driver-specific ones, wrapping the original
        /// exception in each; any other exception passes through unchanged. Example: a
        /// DataObjectAlreadyExistsException raised while creating a driver leaves here as
        /// InstrumentDriverAlreadyExistsException.
        /// </summary>
        private static void RethrowDriverExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new InstrumentDriverNotFoundException(ex);
            }
            catch (DataObjectAlreadyExistsException ex)
            {
                throw new InstrumentDriverAlreadyExistsException(ex);
            }
            catch (NullNotAllowedException ex)
            {
                throw new InstrumentDriverNullNotAllowedException(ex);
            }
        }


    }
}
