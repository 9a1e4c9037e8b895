/*
 * A read-only view over an instrument status record. Each getter reads the stored record at access
 * time, reducing the instrument reference to its id and casting the state to the public enum. The
 * run status is wrapped on demand.
 */
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.Data;

namespace Agilent.CyvaVik.SharedServices
{
    public class ShortInstrumentStatus
    {
        private EntityServices.Instruments.ShortInstrumentStatus _internalStatus;

        internal ShortInstrumentStatus(EntityServices.Instruments.ShortInstrumentStatus internalStatus)
        {
            _internalStatus = internalStatus;
        }
        public int InstrumentId
        {
            get { return (_internalStatus.InstrumentRef).Id; }
        }

        public InstrumentState State
        {
            // The cast goes by underlying numeric value, so both enums must keep matching values.
            // A value with no match becomes an unnamed enum value rather than an error.
            get { return (InstrumentState)_internalStatus.State; }
        }

        public string Title
        {
            get { return _internalStatus.Title; }
        }

        public string UserName
        {
            get { return _internalStatus.UserName; }
        }

        public RunStatus RunStatus
        {
            get
            {
                // A missing run status stays null. Otherwise a new wrapper is made on each access
                // over the same inner object, so setting its properties changes this status
                // record.
                if (_internalStatus.RunStatus == null) return null;
                return new RunStatus(_internalStatus.RunStatus);
            }
        }
    }
}
