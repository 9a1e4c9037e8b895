
/*
 * Exposes an ActivityLog built on the connection given when this assembly creates it.
 */
namespace Agilent.CyvaVik.SharedServices {
    public sealed class Reporting {
        public ActivityLog ActivityLog { get; private set; }
        internal Reporting(Connection connection) { 
            ActivityLog=new ActivityLog(connection);
        }
    }
}
