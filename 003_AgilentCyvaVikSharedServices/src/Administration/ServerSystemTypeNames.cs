using Agilent.CyvaVik.Administration.Data;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// The names that users read for what a server is installed as.
    /// </summary>
    public static class ServerSystemTypeNames
    {
        public static string GetName(ServerSystemType type)
        {
            return type.ToString();
        }
    }
}
