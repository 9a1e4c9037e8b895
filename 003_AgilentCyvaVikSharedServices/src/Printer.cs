/*
 * Wraps a stored printer record so callers can create, read, update and delete it through their
 * connection's entity client. The typed InnerData holds the record, and Location and
 * PrintJobsFolder read and write its fields, reporting an empty field as null. Create must come
 * first on a New object: it sets the connection, links the record to its print server, writes it
 * and reloads the stored copy. Update writes and reloads the same way, and Delete removes the
 * record by reference and marks the object Deleted.
 */
using System;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using PrinterInnerData = Agilent.CyvaVik.EntityServices.Printers.Printer;
using InnerPrinterManager = Agilent.CyvaVik.EntityServices.Printers.IPrinterManager;
using System.Collections.Generic;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Object representing a Printer
    /// </summary>
    public sealed class Printer : Entity
    {
        /// <summary>
        /// Parent print server, set only by the parent-taking constructor and by Create; an object
        /// made any other way keeps null here.
        /// </summary>
        private PrintServer _printserver;
  
        /// <summary>
		/// Parameterless Printer constructor
        /// </summary>
        public Printer()
        {
        }

        internal Printer(Connection connection, PrinterInnerData innerPrinter)
			: base(connection, innerPrinter)
        {
        }

		/// <summary>
		/// Used when the caller already holds the owning server, as PrintServer.GetPrinters does,
		/// so the parent is known without another read.
		/// </summary>
		internal Printer(Connection connection, PrintServer parent, PrinterInnerData innerPrinter)
			: base(connection, innerPrinter)
        {
			_printserver = parent;
        }


		/// <summary>
		/// A static comparer that can be used to determine if Printer objects have the same ID</summary>
		public static readonly IEqualityComparer<Printer> IdComparer = new Comparer<Printer>();


        internal new PrinterInnerData InnerData
        {
            // Hides the base property with the printer record type; the cast throws
            // InvalidCastException if the base holds any other record type.
            get { return (PrinterInnerData)base.InnerData; }
            set { base.InnerData = value; }
        }

		/// <summary>
		/// Provides a unique ID for printer objects.
		/// </summary>
		public string UniqueKey
        {
            get { return Id.ToString(); }
        }

        /// <summary>
        /// Gets or sets the printer location
        /// </summary>
        public string Location
        {
            get {
                // An empty stored location is reported as null, so callers see one value for no
                // location whether the record holds null or an empty string.
                if (!string.IsNullOrEmpty(InnerData.Location))
                {
                    return InnerData.Location;
                }
                else
                {
                    return null;
                }
            }
            set 
            {
                // Both branches store value unchanged; only the getter maps empty to null, so an
                // empty string set here reads back as null.
                if (value != null)
                {
                    InnerData.Location = value;
                }
                else
                {
                    InnerData.Location = null;
                }	
            }
        }

        /// <summary>
        /// Gets or sets the print jobs folder
        /// </summary>
        public string PrintJobsFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(InnerData.JobsFolder))
                {
                    return InnerData.JobsFolder;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value != null)
                {
                    InnerData.JobsFolder = value;
                }
                else
                {
                    InnerData.JobsFolder = null;
                }
            }
        }




		private InnerPrinterManager PrinterManager
		{
			get
			{
				// Resolved from the current Connection on every access, so it works only once a
				// connection is set, which is why Create assigns it first.
				return this.Connection.InnerConnection.EntityClient;
			}
		}

		/// <summary>
		/// Reads Printer information from the database using the given 
		/// data object identifier
		/// </summary>
		protected override BaseObject LoadInnerData(DataObjectRef objRef)
		{
			return Manager.ReadPrinter(objRef);
		}


        /// <summary>
        /// Populates the object with a new instance of a printer entity,
        /// writes it to the database, and transitions the object state to 'Loaded' or 'LoadedModified'.
        /// </summary>
        /// <param name="connection">Connection which identifies the database and user under which the Printer
        /// should be created.</param>
        /// <param name="parent">PrintServer associated with this Printer.</param>
		public void Create(Connection connection, PrintServer parent)
		{
            State.Check(EntityState.New);
			Connection = connection;
			// The server link is set before the write so the created record belongs to parent; a
			// null parent throws here, before _printserver or the store change.
			InnerData.ParentRef = new DataObjectRef(parent.Id);
			_printserver = parent;
			// CreatePrinter returns a reference to the new record, which is read back so InnerData
			// holds the stored copy rather than the unsaved one.
			InnerData = PrinterManager.ReadPrinter(PrinterManager.CreatePrinter(InnerData));
		}

        /// <summary>
		/// Updates a Printer in the database and transitions the object state to 
		/// 'Loaded' or 'LoadedModified'.
        /// </summary>
		public override void Update()
		{
            State.Check(EntityState.Loaded);
			PrinterManager.UpdatePrinter(InnerData);
			// Re-reads by Reference after the write so local fields match what the store kept.
			InnerData = PrinterManager.ReadPrinter(Reference);
		}

        /// <summary>
		/// Deletes a Printer from the database and transitions the object state to 'Deleted'.
        /// </summary>
		public void Delete()
		{
            // NotLoaded is accepted too, so a printer known only by reference can be deleted
            // without reading it first.
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
			Manager.DeletePrinter(Reference);
            State.Set(EntityState.Deleted);
		}


        /// <summary>
        /// Populates the object with a new printer entity. Used
        /// to start the process of adding a new printer
        /// entity
        /// </summary>
		protected override BaseObject LoadNewObject()
		{
			return new PrinterInnerData();
		}

		/// <summary>
		/// Gets the Printer activity log subsystem object</summary>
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
