/*
 * Instrument states; NotConnected is zero, so it is the default value.
 */
namespace Agilent.CyvaVik.SharedServices
{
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
}
