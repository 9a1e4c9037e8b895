using System.Collections.Generic;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Printers;
using System.Linq;


namespace Agilent.CyvaVik.SharedServices
{
    public sealed class PrinterRepository
    {
        private readonly Connection _connection;
        private readonly IPrinterManager _manager;

        public PrinterRepository(Connection connection)
        {
            _connection = connection;
            _manager = connection.InnerConnection.EntityClient;
        }

        /// <summary>
        /// Gets a printer.
        /// </summary>
        /// <param name="printerId">Printer Id</param>
        /// <returns>A printer.</returns>
        public Printer Get(int printerId)
        {
            var serverPrinter = _manager.ReadPrinter(new DataObjectRef(printerId));
            return new Printer(_connection, serverPrinter);
        }

        /// <summary>
        /// Returns all the printers on the system
        /// </summary>
        /// <returns>An IEnumerable of Printer with the printers found</returns>
        public IEnumerable<Printer> GetAllPrinters()
        {
            return _manager.ReadAllPrinters().Select(i => new Printer(_connection, i));
        }

        /// <summary>
        /// Implements the [] operator.
        /// </summary>
        /// <param name="id">Printer id</param>
        /// <returns>A printer.</returns>
        /// <exception cref="ObjectNotFoundException">Throws ObjectNotFoundException if printer with the specified id doesn't exist.</exception>
        public Printer this[int id]
        {
            get { return Get(id); }
        }
    }


}
