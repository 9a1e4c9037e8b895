/*
 * Gives a location-tree node access to its child locations and instruments and to the printer that
 * applies to it. Every query goes to the entity's Manager as instrument manager, passes this
 * node's Reference, and wraps each result in a client object bound to the same Connection. Child
 * locations and instruments receive this node as their parent. The Printer getter uses the printer
 * assigned to this node if there is one; otherwise it asks the subclass, through GetParentPrinter,
 * for an inherited printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.DataObjects.Data;
using EsInstruments = Agilent.CyvaVik.EntityServices.Instruments;
using Linq = System.Linq;

namespace Agilent.CyvaVik.SharedServices
{
    public abstract class InstrumentLocationCollection : Entity
    {
        protected InstrumentLocationCollection()
        {
        }

        protected InstrumentLocationCollection(Connection connection, DataObjectRef locRef)
            : base(connection, locRef)
        {
        }

        protected InstrumentLocationCollection(Connection connection, EsInstruments.Location innerObject)
            : base(connection, innerObject)
        {
        }

        /// <summary>
        /// Hides the base InnerData with a Location-typed view. The getter's cast throws
        /// InvalidCastException if the base holds an object that is not a Location.
        /// </summary>
        internal new EsInstruments.Location InnerData
        {
            get { return (EsInstruments.Location)base.InnerData; }
            set { base.InnerData = value; }
        }

        /// <summary>
        ///     Returns plain information about all chilren locations.
        /// </summary>
        public IEnumerable<LocationInfo> GetLocationsInfo()
        {
            // Children are queried on the server by this node's Reference, so both the NotLoaded
            // and the Loaded flag are passed as accepted states.
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // The server call runs at once, but Select is lazy: every enumeration of the result
            // builds new LocationInfo wrappers.
            return Manager.GetChildLocationsInfo(Reference).Select(i => new LocationInfo(i));
        }

        /// <summary>
        ///     Returns plain information about all chilren instruments.
        /// </summary>
        public IEnumerable<InstrumentInfo> GetInstrumentsInfo()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            return Manager.GetChildInstrumentsInfo(Reference).Select(i => new InstrumentInfo(i));
        }

        /// <summary>
        ///     Returns child locations.
        /// </summary>
        public IEnumerable<Location> GetLocations()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // Passes this node as the parent of each wrapped child location.
            return Manager.GetChildLocations(Reference).Select(
                l => new Location(Connection, this, l));
        }

        /// <summary>
        ///     Returns child instruments.
        /// </summary>
        public IEnumerable<Instrument> GetInstruments()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            return Manager.GetChildInstruments(Reference).Select(
                i => new Instrument(Connection, this, i));
        }

        /// <summary>
        ///     Checks for location name duplication.
        /// </summary>
        /// <param name="locationName">String location name.</param>
        /// <returns>True if location name has duplication.</returns>
        public bool IsDuplicateLocationName(string locationName)
        {
            // The check runs on the server within this node's Reference. Unlike the getters above,
            // it makes no entity-state check first.
            return Manager.IsDuplicateLocationName(Reference, locationName);
        }

        /// <summary>
        ///     Checks for instrument name duplication.
        /// </summary>
        /// <param name="instrumentName">String instrument name.</param>
        /// <returns>True if instrument name has duplication.</returns>
        public bool IsDuplicateInstrumentName(string instrumentName)
        {
            return Manager.IsDuplicateInstrumentName(Reference, instrumentName);
        }

        /// <summary>
        ///     SYS method: setting this value can lead to data integrity problems
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Printer Printer
        {
            get
            {
                DataObjectRef printer = InnerData.Printer;
                // A null or empty reference means no printer is assigned at this node, so the
                // getter falls back to the inherited printer.
                if (!DataObjectRef.IsNullOrEmpty(printer))
                {
                    return Connection.Printers.Get(printer.Id);
                }
                else
                {
                    return GetParentPrinter();
                }
            }
            set
            {
                // Assigning null clears this node's own assignment, after which the getter returns
                // GetParentPrinter's result. Only the printer's Reference is stored.
                InnerData.Printer = value == null ? null : value.Reference;
            }
        }

        /// <summary>
        /// Subclasses supply the printer that applies when this node has none of its own.
        /// </summary>
        protected abstract Printer GetParentPrinter();
    }
}
