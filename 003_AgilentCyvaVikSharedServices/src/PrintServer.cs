/*
 * Wraps a stored print server record so callers can create, read, update and delete it through
 * their connection's entity client. Location maps to the record's Address field and reports an
 * empty value as null. Create sets the connection, writes the New object and reloads the stored
 * copy; Update writes and reloads by Reference; Delete removes the record and marks the object
 * Deleted. GetPrinters asks the entity client for the printers under this server and wraps each
 * one with this server as its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using PrintServerInnerData = Agilent.CyvaVik.EntityServices.Printers.PrintServer;
using InnerPrinterManager = Agilent.CyvaVik.EntityServices.Printers.IPrinterManager;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Object representing a PrintServer
    /// </summary>
    public sealed class PrintServer : Entity
    {
        /// <summary>
		/// Parameterless PrintServer constructor
        /// </summary>
        public PrintServer()
        {
        }

        internal PrintServer(Connection connection, PrintServerInnerData innerPrintServer)
			: base(connection, innerPrintServer)
        {
        }

		/// <summary>
		/// A static comparer that can be used to determine if PrintServer objects have the same ID</summary>
		public static readonly IEqualityComparer<PrintServer> IdComparer = new Comparer<PrintServer>();


        internal new PrintServerInnerData InnerData
        {
            // Hides the base property with the print server record type; the cast throws
            // InvalidCastException if the base holds another record type.
            get { return (PrintServerInnerData)base.InnerData; }
            set { base.InnerData = value; }
        }


		/// <summary>
		/// Provides a unique ID for printserver objects.
		/// </summary>
		public string UniqueKey
		{
			get
			{
				return Id.ToString();
			}
		}


        /// <summary>
		/// Gets an enumeration of printers attached
		/// to the print server
        /// </summary>
        public IEnumerable<Printer> GetPrinters()
        {
            // The query runs when GetPrinters is called, against this server's Reference; only the
            // wrapping below is deferred.
            var innerPrinters = PrinterManager.GetPrintersForPrintServer(Reference);
			// Select is deferred, so each enumeration of the result builds new Printer objects
			// over the same records, all sharing this Connection and this server as parent.
			return innerPrinters.Select(i => new Printer(this.Connection, this, i));
        }

		/// <summary>
		/// Reads print server information from the database using the given 
		/// data object identifier
		/// </summary>
		protected override BaseObject LoadInnerData(DataObjectRef objRef)
		{
			return Manager.ReadPrintServer(objRef);
		}


        /// <summary>
        /// Gets or sets the print server location
        /// </summary>
        public string Location
        {
            get {
                // The location is kept in the record's Address field; an empty address is reported
                // as null.
                if (!string.IsNullOrEmpty(InnerData.Address))
                {
                    return InnerData.Address;
                }
                else
                {
                    return null;
                }
            }
            // Unlike the getter, the setter stores value as given, so an empty string is kept and
            // reads back as null.
            set { InnerData.Address = value; }
        }

		private InnerPrinterManager PrinterManager
		{
			get
			{
				return this.Connection.InnerConnection.EntityClient;
			}
		}

        /// <summary>
        /// Populates the object with a new instance of a print server entity,
        /// writes it to the database, and transitions the object state to 'Loaded' or 'LoadedModified'.
        /// </summary>
        /// <param name="connection">Connection which identifies the database and user under which the PrintServer
        /// should be created.</param>
		public void Create(Connection connection)
		{
            State.Check(EntityState.New);
			Connection = connection;
			// Connection is assigned first because PrinterManager reads it; the reference returned
			// by CreatePrintServer is read back so InnerData holds the stored record.
			InnerData = PrinterManager.ReadPrintServer(PrinterManager.CreatePrintServer(InnerData));
		}

        /// <summary>
		/// Updates a PrintServer in the database and transitions the object state to 
		/// 'Loaded' or 'LoadedModified'.
        /// </summary>
		public override void Update()
		{
            State.Check(EntityState.Loaded);          
			PrinterManager.UpdatePrintServer(InnerData);
			// Re-reads by Reference after the write so local fields match what the store kept.
			InnerData = PrinterManager.ReadPrintServer(Reference);
		}

        /// <summary>
		/// Deletes a PrintServer from the database and transitions the object state to 'Deleted'.
        /// </summary>
		public void Delete()
		{
            // NotLoaded is accepted, so a server can be deleted by reference without reading it
            // first.
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
			PrinterManager.DeletePrintServer(Reference);
            State.Set(EntityState.Deleted);
		}

        /// <summary>
        /// Populates the object with a new print server entity. Used
        /// to start the process of adding a new print server
        /// entity
        /// </summary>
		protected override BaseObject LoadNewObject()
		{
			return new PrintServerInnerData();
		}

		/// <summary>
		/// Gets the print server activity log subsystem object</summary>
		protected override ActivityLogSubsystem ActivityLogSubsystem
		{
			get { return ActivityLogSubsystem.Printer; }
		}

		/// <summary>
		/// Gets the source subsystem entry for this entity.</summary>
		internal override Security.Subsystem GetEntitySubsystem()
		{
			return Security.Subsystem.Administrative;
		}
	}
}
