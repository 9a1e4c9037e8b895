/*
 * Returns InstrumentController wrappers for controllers read through the connection's entity
 * client, either one by numeric id or all at once. No results are cached, so every lookup asks the
 * manager again and builds a new wrapper.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Controllers;

namespace Agilent.CyvaVik.SharedServices
{
    public sealed class InstrumentControllerRepository
    {
        private readonly Connection _connection;
        private readonly IInstrumentControllerManager _manager;

        public InstrumentControllerRepository(Connection connection) 
        {
            _connection = connection;
            // The manager is captured once here; a connection without an InnerConnection fails at
            // construction.
            _manager = connection.InnerConnection.EntityClient;
        }

        /// <summary>
        /// Get the controller instance
        /// </summary>
        public InstrumentController Get(int controllerId)
        {
            // The numeric id is turned into a DataObjectRef before the read.
            var innerInstrumentController = _manager.ReadInstrumentController(new DataObjectRef(controllerId));
            return new InstrumentController(_connection, innerInstrumentController);
        }

        public IEnumerable<InstrumentController> GetAllControllers()
        {
            var controllers = _manager.GetAllInstrumentControllers();
            // The controllers are fetched when this method runs, but the wrappers are created
            // lazily, anew on each enumeration.
            return controllers.Select(i => new InstrumentController(_connection, i));
        }

        public InstrumentController this[int controllerId]
        {
            // Same as Get, a new wrapper per access.
            get { return Get(controllerId); }
        }
    }
}
