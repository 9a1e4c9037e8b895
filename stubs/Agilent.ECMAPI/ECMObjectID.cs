/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): the id of a server object, see EcmServer.cs.
 */
namespace Agilent.ECMAPI
{
    public class ECMObjectID
    {
        public ECMObjectID(string value)
        {
            StringValue = value ?? string.Empty;
        }

        public string StringValue { get; private set; }

        public override string ToString()
        {
            return StringValue;
        }
    }
}
