/*
 * A public wrapper over the entity-services RunStatus. Every property get and set goes straight to
 * the inner object, so a change made through the wrapper is a change to that inner instance. The
 * public constructor creates a fresh inner object, while the internal one wraps an existing
 * object, as ShortInstrumentStatus does.
 */
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices
{
    public sealed class RunStatus
    {
        /// <summary>
        /// The inner object is kept as a reference, not copied, and is exposed internally so the
        /// same instance can go back to the services layer.
        /// </summary>
        internal EntityServices.Instruments.RunStatus InternalRunStatus { get; private set; }

        public RunStatus()
        {
            InternalRunStatus = new EntityServices.Instruments.RunStatus();
        }

        internal RunStatus(EntityServices.Instruments.RunStatus runStatus)
        {
            InternalRunStatus = runStatus;
        }

        public int CurrentRun
        {
            get { return InternalRunStatus.CurrentRun; }
            set { InternalRunStatus.CurrentRun = value; }
        }

        public int TotalRuns
        {
            get { return InternalRunStatus.TotalRuns; }
            set { InternalRunStatus.TotalRuns = value; }
        }

        public int CurrentRunElapsedSeconds
        {
            get { return InternalRunStatus.CurrentRunElapsedSeconds; }
            set { InternalRunStatus.CurrentRunElapsedSeconds = value; }
        }

        public int CurrentRunTotalSeconds
        {
            get { return InternalRunStatus.CurrentRunTotalSeconds; }
            set { InternalRunStatus.CurrentRunTotalSeconds = value; }
        }
    }
}
