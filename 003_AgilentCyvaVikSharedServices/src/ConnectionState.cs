namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// The state of a connection
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// The connection is closed.
        /// </summary>
        Closed,
        /// <summary>
        /// The connection is connected.
        /// </summary>
        Open = 1,
        /// <summary>
        /// The connection is faulted.
        /// </summary>
        Faulted = 2,
        /// <summary>
        /// The connection used the per-call model. The connection always stays in this state.
        /// </summary>
        PerCallConnection = 3,
    }
}
