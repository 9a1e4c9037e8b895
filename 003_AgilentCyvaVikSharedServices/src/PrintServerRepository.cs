/*
 * Gives read-only access to print servers through the printer manager taken from the connection's
 * entity client. Each server record is wrapped in a PrintServer that also carries the connection.
 * The indexer simply calls Get.
 */
using System.Collections.Generic;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Printers;
using System.Linq;


namespace Agilent.CyvaVik.SharedServices
{
    public sealed class PrintServerRepository
    {
        private readonly Connection _connection;
        private readonly IPrinterManager _manager;
        
        public PrintServerRepository(Connection connection)
        {
            _connection = connection;
            _manager = connection.InnerConnection.EntityClient;
        }

        public PrintServer Get(int printServerId)
        {
            var serverPrintServer = _manager.ReadPrintServer(new DataObjectRef(printServerId));
            return new PrintServer(_connection, serverPrintServer);
        }

        public IEnumerable<PrintServer> GetAllPrintServers()
        {
            // ReadAllPrintServers runs as soon as this method is called. The Select is deferred,
            // though, so a new PrintServer wrapper is created each time the result is enumerated.
            return _manager.ReadAllPrintServers().Select(i => new PrintServer(_connection, i));
        }

        public PrintServer this[int id]
        {
            get { return Get(id); }
        }
    }


}
