/*
 * The server refused the call because it is under maintenance.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ServerIsUnderMaintenanceException : SharedServicesException
    {
        public ServerIsUnderMaintenanceException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
