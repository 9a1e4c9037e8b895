/*
 * Looks up instrument drivers through the connection's entity client and wraps each result as an
 * InstrumentDriver, by numeric id, by unique key alone, by unique key within an application, or
 * all together. Nothing is cached, and the manager is fetched from the connection on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Drivers;

namespace Agilent.CyvaVik.SharedServices
{
    public sealed class InstrumentDriverRepository
    {
        private readonly Connection _connection;

        internal InstrumentDriverRepository(Connection connection)
        {
            _connection = connection;
        }

        public InstrumentDriver this[int driverId]
        {
            get
            {
                // The id is wrapped in a DataObjectRef for the read.
                var innerInstrumentDriver = Manager.ReadInstrumentDriver(new DataObjectRef(driverId));
                return new InstrumentDriver(_connection, innerInstrumentDriver);
            }
        }

        public InstrumentDriver this[string driverUniqueKey]
        {
            get
            {
                // Passing null as the application searches by key without an application scope.
                var innerInstrumentDriver = Manager.FindInstrumentDriver(driverUniqueKey, null);
                return new InstrumentDriver(_connection, innerInstrumentDriver);
            }
        }

        public InstrumentDriver this[Application application, string driverUniqueKey]
        {
            get
            {
                // The application must be non-null, because its Reference is read to narrow the
                // search.
                var innerInstrumentDriver = Manager.FindInstrumentDriver(driverUniqueKey, application.Reference);
                return new InstrumentDriver(_connection, innerInstrumentDriver);
            }
        }

        public IEnumerable<InstrumentDriver> GetAllDrivers()
        {
            // The driver list is read immediately, while the wrappers are built lazily as the
            // result is enumerated.
            return Manager.ReadAllInstrumentDrivers().Select(i => new InstrumentDriver(_connection, i));
        }

        private IInstrumentDriverManager Manager
        {
            // Resolved on each access instead of being stored, unlike
            // InstrumentControllerRepository.
            get { return this._connection.InnerConnection.EntityClient; }
        }
    }
}
