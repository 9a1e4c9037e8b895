using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Instruments
{
    /// <summary>
    /// A location in the tree of locations that holds the instruments.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RootLocation))]
    public class Location : BaseObject
    {
        /// <summary>The printer assigned here; null or empty when it is inherited from the parent.</summary>
        [DataMember] public DataObjectRef Printer { get; set; }

        public virtual bool IsRoot
        {
            get { return false; }
        }
    }

    /// <summary>
    /// The root of the location tree.
    /// </summary>
    [DataContract]
    public class RootLocation : Location
    {
        public override bool IsRoot
        {
            get { return true; }
        }
    }

    [DataContract]
    public class LocationInfo : EntityInfo
    {
    }

    /// <summary>
    /// An instrument: its controller, driver, application and printer, and its configuration state.
    /// </summary>
    [DataContract]
    public class Instrument : BaseObject
    {
        [DataMember] public DataObjectRef InstrumentController { get; set; }
        [DataMember] public DataObjectRef Driver { get; set; }
        [DataMember] public DataObjectRef Application { get; set; }
        /// <summary>The printer assigned here; null or empty when it is inherited from the location.</summary>
        [DataMember] public DataObjectRef Printer { get; set; }
        [DataMember] public bool IsLocked { get; set; }
        [DataMember] public bool Configured { get; set; }
        [DataMember] public string LastConfiguredBy { get; set; }
        [DataMember] public DateTime? LastConfigurationDate { get; set; }
    }

    [DataContract]
    public class InstrumentInfo : EntityInfo
    {
    }

    public enum InstrumentState
    {
        NotConnected = 0,
        Idle,
        Error,
        PreRun,
        Running,
        NotReady,
        MaintananceDue
    }

    /// <summary>
    /// A run on an instrument.
    /// </summary>
    [DataContract]
    public class RunInfo
    {
        [DataMember] public string Title { get; set; }
        [DataMember] public string UserName { get; set; }
    }

    /// <summary>
    /// Progress of the runs of a sequence.
    /// </summary>
    [DataContract]
    public class RunStatus
    {
        [DataMember] public int CurrentRun { get; set; }
        [DataMember] public int TotalRuns { get; set; }
        [DataMember] public int CurrentRunElapsedSeconds { get; set; }
        [DataMember] public int CurrentRunTotalSeconds { get; set; }
    }

    /// <summary>
    /// The live status of an instrument, which its controller writes and which expires.
    /// </summary>
    [DataContract]
    public class InstrumentStatus
    {
        public InstrumentStatus()
        {
            RunQueue = new List<RunInfo>();
        }

        [DataMember] public InstrumentState State { get; set; }
        [DataMember] public RunInfo CurrentRun { get; set; }
        [DataMember] public List<RunInfo> RunQueue { get; set; }
        [DataMember] public RunStatus RunStatus { get; set; }
    }

    /// <summary>
    /// The status of an instrument in short, for lists of many instruments.
    /// </summary>
    [DataContract]
    public class ShortInstrumentStatus
    {
        [DataMember] public DataObjectRef InstrumentRef { get; set; }
        [DataMember] public InstrumentState State { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public RunStatus RunStatus { get; set; }
    }
}
