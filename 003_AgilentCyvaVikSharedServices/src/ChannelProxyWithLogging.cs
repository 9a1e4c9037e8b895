/*
 * Serves as the base for the service proxies: it intercepts each call, forwards it to
 * ChannelProxy<T>, and reports any exception to Log.ReportServerException before rethrowing it, so
 * a derived InvokeMethod that calls base sees each exception only after it has been logged.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.Security.Data;


namespace Agilent.CyvaVik.SharedServices
{
    internal class ChannelProxyWithLogging<T> : ChannelProxy<T> where T : class
    {
        public ChannelProxyWithLogging(Uri serviceUri, bool encrypted, Ticket ticket)
            : base(serviceUri, encrypted, ticket)
        {
        }

        public ChannelProxyWithLogging(Uri serviceUri, bool encrypted)
            : base(serviceUri, encrypted)
        {
        }

        protected override IMethodReturnMessage InvokeMethod(IMethodCallMessage callMsg)
        {
            try
            {
                return base.InvokeMethod(callMsg);
            }
            catch (Exception e)
            {
                Log.ReportServerException(e);
                // A bare throw keeps the original type and stack trace for the derived proxies'
                // catch clauses.
                throw;
            }
        }
    }
}
