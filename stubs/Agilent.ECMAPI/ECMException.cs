/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): an error answered by the server, see EcmServer.cs.
 * Codes used: -22 no server, -6 wrong user name or password, -75 licence not valid or not logged in,
 * -77 user disabled, 1 folder exists, -2147221304 invalid path.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.ECMAPI
{
    [Serializable]
    public class ECMException : Exception
    {
        public ECMException(int code, string message)
            : base(message)
        {
            ECMCode = code;
        }

        protected ECMException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ECMCode = info.GetInt32("ECMCode");
        }

        public int ECMCode { get; private set; }

        public string ECMMessage { get { return Message; } }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ECMCode", ECMCode);
        }
    }
}
