using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace Agilent.CyvaVik.Communication
{
    /// <summary>
    /// Carries a service exception to the client inside the <see cref="ExceptionDetail"/> of a fault
    /// (its HelpLink holds the serialized exception), so that the client throws the same type again.
    /// </summary>
    internal static class ExceptionTransfer
    {
        private const string Marker = "serialized-exception:";

        internal static ExceptionDetail Pack(Exception error)
        {
            if (error.GetType().IsSerializable)
            {
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        new BinaryFormatter().Serialize(stream, error);
                        error.HelpLink = Marker + Convert.ToBase64String(stream.ToArray());
                    }
                }
                catch (Exception)
                {
                    // Not serializable after all: the client gets the plain fault.
                }
            }
            var detail = new ExceptionDetail(error);
            // Not every runtime copies HelpLink, and its setter is not public everywhere.
            typeof(ExceptionDetail).GetProperty("HelpLink").SetValue(detail, error.HelpLink, null);
            return detail;
        }

        /// <summary>
        /// The exception that the service threw, or the fault itself when it carries none.
        /// </summary>
        internal static Exception Unpack(FaultException<ExceptionDetail> fault)
        {
            string helpLink = fault.Detail == null ? null : fault.Detail.HelpLink;
            if (helpLink == null || !helpLink.StartsWith(Marker, StringComparison.Ordinal))
            {
                return fault;
            }
            try
            {
                using (var stream = new MemoryStream(Convert.FromBase64String(helpLink.Substring(Marker.Length))))
                {
                    var error = (Exception)new BinaryFormatter().Deserialize(stream);
                    error.HelpLink = null;
                    return error;
                }
            }
            catch (Exception)
            {
                return fault;
            }
        }
    }
}
