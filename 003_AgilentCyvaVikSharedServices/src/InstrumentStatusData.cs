using System.Collections.Generic;
using Agilent.CyvaVik.EntityServices.Instruments;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// The client's working copy of an instrument's status: InstrumentStatus reads and changes it,
    /// and <see cref="ToInternalStatus"/> gives the form that is written back to the server.
    /// </summary>
    internal sealed class InstrumentStatusData
    {
        public InstrumentStatusData(EntityServices.Instruments.InstrumentStatus status)
        {
            State = (InstrumentState)status.State;
            CurrentRun = status.CurrentRun;
            RunQueue = status.RunQueue == null ? new List<RunInfo>() : new List<RunInfo>(status.RunQueue);
            RunStatus = status.RunStatus == null ? null : new RunStatus(status.RunStatus);
        }

        public InstrumentState State { get; set; }

        public RunInfo CurrentRun { get; set; }

        public List<RunInfo> RunQueue { get; private set; }

        public RunStatus RunStatus { get; set; }

        /// <summary>
        /// A snapshot: later changes to this copy don't reach a status that is already on its way.
        /// </summary>
        public EntityServices.Instruments.InstrumentStatus ToInternalStatus()
        {
            return new EntityServices.Instruments.InstrumentStatus
            {
                State = (EntityServices.Instruments.InstrumentState)State,
                CurrentRun = CurrentRun,
                RunQueue = new List<RunInfo>(RunQueue),
                RunStatus = RunStatus == null ? null : RunStatus.InternalRunStatus
            };
        }
    }
}
