using System.ServiceModel;
using System.Xml;

namespace Agilent.CyvaVik.Communication
{
    /// <summary>
    /// The binding that clients and the server program use for every service: plain HTTP, large
    /// messages (attachments, long lists).
    /// </summary>
    public static class ServiceBinding
    {
        public static BasicHttpBinding Create()
        {
            return new BasicHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
        }
    }
}
