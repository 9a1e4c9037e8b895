using Agilent.CyvaVik.SharedServices;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Hands out the tickets another process needs to reach the same storage session.
    /// </summary>
    public interface IStorageTicketFactory
    {
        TicketContainer GetTicketsForExternalUse();
    }
}
