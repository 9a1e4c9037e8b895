/*
 * Defines the service operations on the tree of locations and the instruments in it: creating,
 * reading, moving and deleting both, looking instruments up by application or driver, locking
 * them, and writing and reading their expiring live status.
 */
using System;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Instruments
{
    [ServiceContract]
    public interface IInstrumentManager
    {
        /// <summary>
        /// Starting point for walking the tree with GetChildLocations or GetChildLocationsInfo.
        /// </summary>
        [OperationContract]
        DataObjectRef GetRootLocationRef();

        /// <summary>
        /// Returns the reference of the new location, built from the prototype's fields.
        /// </summary>
        [OperationContract]
        DataObjectRef CreateLocation(Location prototype);

        /// <summary>The root location comes back as a <see cref="RootLocation"/>.</summary>
        [OperationContract]
        Location ReadLocation(DataObjectRef locationRef);

        /// <summary>
        /// Batch form of ReadLocation, taking several references in one call.
        /// </summary>
        [OperationContract]
        Location[] ReadLocations(DataObjectRef[] locationRefs);

        [OperationContract]
        void UpdateLocation(Location location);

        [OperationContract]
        void DeleteLocation(DataObjectRef locationRef);

        /// <summary>
        /// parentGroupRef names the location that becomes the new parent.
        /// </summary>
        [OperationContract]
        void MoveLocation(DataObjectRef locationRef, DataObjectRef parentGroupRef);

        [OperationContract]
        Location[] GetChildLocations(DataObjectRef locationRef);

        /// <summary>
        /// LocationInfo carries only the EntityInfo fields, without the attributes, change log and
        /// printer that a full Location has.
        /// </summary>
        [OperationContract]
        LocationInfo[] GetChildLocationsInfo(DataObjectRef locationRef);

        [OperationContract]
        bool IsDuplicateLocationName(DataObjectRef locationRef, string locationName);

        [OperationContract]
        LocationInfo[] GetAllAvailableLocations();

        /// <summary>
        /// Returns the reference of the new instrument.
        /// </summary>
        [OperationContract]
        DataObjectRef CreateInstrument(Instrument prototype);

        [OperationContract]
        Instrument ReadInstrument(DataObjectRef instrumentRef);

        /// <summary>
        /// Batch form of ReadInstrument, taking several references in one call.
        /// </summary>
        [OperationContract]
        Instrument[] ReadInstruments(DataObjectRef[] instrumentRefs);

        [OperationContract]
        void UpdateInstrument(Instrument instrument);

        [OperationContract]
        void DeleteInstrument(DataObjectRef instrumentRef);

        [OperationContract]
        void MoveInstrument(DataObjectRef instrumentRef, DataObjectRef locationRef);

        [OperationContract]
        Instrument[] GetChildInstruments(DataObjectRef locationRef);

        /// <summary>
        /// Returns InstrumentInfo records, which hold only the EntityInfo fields and no attributes
        /// or assignments.
        /// </summary>
        [OperationContract]
        InstrumentInfo[] GetChildInstrumentsInfo(DataObjectRef locationRef);

        [OperationContract]
        bool IsDuplicateInstrumentName(DataObjectRef locationRef, string instrumentName);

        [OperationContract]
        Instrument[] FindInstrumentsByApplication(DataObjectRef appRef);

        [OperationContract]
        Instrument[] FindInstrumentsByDriver(DataObjectRef driverRef);

        [OperationContract]
        InstrumentInfo[] GetAllAvailableInstruments();

        /// <summary>
        /// Instrument exposes the lock as IsLocked.
        /// </summary>
        [OperationContract]
        void LockInstrument(DataObjectRef instrumentRef);

        [OperationContract]
        void UnlockInstrument(DataObjectRef instrumentRef);

        /// <summary>
        /// Instrument keeps its configuration state in Configured, LastConfiguredBy and
        /// LastConfigurationDate.
        /// </summary>
        [OperationContract]
        void ConfirmConfigure(DataObjectRef instrumentRef);

        /// <summary>Keeps the status for <paramref name="lifetime"/>.</summary>
        [OperationContract]
        void WriteInstrumentStatus(DataObjectRef instrumentRef, InstrumentStatus status, TimeSpan lifetime);

        /// <summary>Null when the instrument has no status that is still alive.</summary>
        [OperationContract]
        InstrumentStatus ReadInstrumentStatus(DataObjectRef instrumentRef);

        [OperationContract]
        void ClearInstrumentStatus(DataObjectRef instrumentRef);

        /// <summary>One entry per reference, in the same order.</summary>
        [OperationContract]
        ShortInstrumentStatus[] GetShortInstrumentStatus(DataObjectRef[] ids);

        [OperationContract]
        string GetDebugStatusDump();
    }
}
