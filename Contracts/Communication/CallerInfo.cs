using System;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Agilent.CyvaVik.Communication
{
    /// <summary>
    /// Who is calling: the client sends its host and application name with every message; on the
    /// service side <see cref="Instance"/> returns them for the call in progress.
    /// </summary>
    [DataContract]
    public class CallerInfo
    {
        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        /// <summary>
        /// The caller of the current service call, or null outside a call.
        /// </summary>
        public static CallerInfo Instance
        {
            get
            {
                OperationContext context = OperationContext.Current;
                return context == null ? null : CallHeaders.ReadCallerInfo(context);
            }
        }

        internal static CallerInfo OfThisProcess()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return new CallerInfo
            {
                HostName = Dns.GetHostName(),
                ApplicationName = entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName
            };
        }
    }
}
