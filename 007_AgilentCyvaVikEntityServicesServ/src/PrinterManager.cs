/*
 * Serves printer and print-server records by handing each operation to a generic helper of the
 * base manager, together with one of two wrapper methods that turn storage exceptions into
 * printer- or print-server-specific ones. Print servers sit under one printers root, and printers
 * sit under a print server, so listing every printer means reading all servers first and then each
 * server's children. The class keeps no state of its own beyond what the base class holds.
 */
using System;
using System.Collections.Generic;

using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Printers;
using Agilent.CyvaVik.Exceptions;

using BaseManager = Agilent.CyvaVik.EntityServices.Service.BaseEntityManager;
using DomainDataObject = Agilent.CyvaVik.EntityServices.Printers.Printer;
using ParentDataObject = Agilent.CyvaVik.EntityServices.Printers.PrintServer;
using GrandParentDataObject = Agilent.CyvaVik.EntityServices.Printers.PrintServer;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class PrinterManager : BaseManager, IPrinterManager
    {
        /// <summary>
        /// All three arguments go straight to the base class.
        /// </summary>
        public PrinterManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions) 
            : base(services, doConverter, permissions)
        {
        }

        #region IPrinterManager member
        /// <summary>
        /// Get all available print servers.
        /// </summary>
        public PrintServer[] ReadAllPrintServers()
        {
            // The printers root is read first, and its print-server children are then loaded from
            // it.
            return this.LoadChildren<PrintersRoot, PrintServer>(this.ReadRoot<PrintersRoot>());
        }

        /// <summary>
        /// Get all available printers.
        /// </summary>
        public Printer[] ReadAllPrinters()
        {
            List<Printer> allPrinters = new List<Printer>();
            // Each server costs a separate child query. With two servers holding 3 and 0 printers,
            // the result is those 3 printers, in server order.
            PrintServer[] allPrintServers = ReadAllPrintServers();
            foreach (PrintServer printserver in allPrintServers)
            {
                // An exception while reading any one server ends the whole call, and printers
                // already gathered are discarded.
                allPrinters.AddRange(GetPrintersForPrintServer(printserver.Reference));
            }

            return allPrinters.ToArray();
        }

        /// <summary>
        /// Get printers.
        /// </summary>
        public Printer[] GetPrintersForPrintServer(DataObjectRef serverRef)
        {
            // Both the parent and grandparent aliases name PrintServer, so the same type is passed
            // twice. Lookup failures come back as print-server errors because the reference given
            // is the server's.
            return LoadChildrenEx<ParentDataObject, GrandParentDataObject, DomainDataObject>(serverRef, RethrowPrintServerExceptions);
        }

        /// <summary>
        /// Create a printer.
        /// </summary>
        public DataObjectRef CreatePrinter(Printer prototype)
        {
            // Both the print-server wrapper and the printer wrapper are handed over, so failures
            // here can surface as either kind of error.
            return GenericCreate<Printer, PrintServer, PrintServer>(prototype, RethrowPrintServerExceptions, RethrowPrinterExceptions);
        }

        /// <summary>
        /// Read a printer.
        /// </summary>
        public Printer ReadPrinter(DataObjectRef printerRef)
        {
            return GenericRead<Printer>(printerRef, RethrowPrinterExceptions);
        }

        /// <summary>
        /// Update a printer.
        /// </summary>
        public void UpdatePrinter(Printer printer)
        {
            GenericUpdate<Printer>(printer, RethrowPrinterExceptions);
        }

        /// <summary>
        /// Delete a printer.
        /// </summary>
        public void DeletePrinter(DataObjectRef printerRef)
        {
            GenericDelete<Printer>(printerRef, RethrowPrinterExceptions);
        }

        /// <summary>
        /// Create a print server.
        /// </summary>
        public DataObjectRef CreatePrintServer(PrintServer prototype)
        {
            // Print servers are created directly under the printers root, whereas printers are
            // created under a server.
            return GenericCreateUnderRoot<PrintServer, PrintersRoot>(prototype, RethrowPrintServerExceptions);
        }

        /// <summary>
        /// Read a print server.
        /// </summary>
        public PrintServer ReadPrintServer(DataObjectRef serverRef)
        {
            return GenericRead<PrintServer>(serverRef, RethrowPrintServerExceptions);
        }

        /// <summary>
        /// Update a print server.
        /// </summary>
        public void UpdatePrintServer(PrintServer server)
        {
            GenericUpdate<PrintServer>(server, RethrowPrintServerExceptions);
        }

        /// <summary>
        /// Delete a print server.
        /// </summary>
        public void DeletePrintServer(DataObjectRef serverRef)
        {
            GenericDelete<PrintServer>(serverRef, RethrowPrintServerExceptions);
        }
        #endregion

        /// <summary>
        /// Runs the action and maps not-found, already-exists and null-not-allowed storage errors
        /// to their printer counterparts, passing the original exception into each. Any other
        /// exception passes through unchanged.
        /// </summary>
        private static void RethrowPrinterExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (DataObjectNotFoundException e)
            {
                throw new PrinterNotFoundException(e);
            }
            catch (DataObjectAlreadyExistsException e)
            {
                throw new PrinterAlreadyExistsException(e);
            }
            catch (NullNotAllowedException e)
            {
                throw new PrinterNullNotAllowedException(e);
            }
        }

        /// <summary>
        /// Applies the same three mappings as the printer wrapper, but to print-server exceptions.
        /// The two wrappers must be kept in step when a new storage error is handled.
        /// </summary>
        private static void RethrowPrintServerExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (DataObjectNotFoundException e)
            {
                throw new PrintServerNotFoundException(e);
            }
            catch (DataObjectAlreadyExistsException e)
            {
                throw new PrintServerAlreadyExistsException(e);
            }
            catch (NullNotAllowedException e)
            {
                throw new PrintServerNullNotAllowedException(e);
            }
        }
    }
}
