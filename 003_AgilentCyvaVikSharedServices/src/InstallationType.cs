/*
 * Kinds of installation: a single workstation or a server.
 */
namespace Agilent.CyvaVik.SharedServices
{
    public enum InstallationType
    {
        Workstation,
        Server
    }
}
