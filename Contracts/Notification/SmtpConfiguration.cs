using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Notification
{
    /// <summary>
    /// The mail server that notifications are sent through.
    /// </summary>
    [DataContract]
    public class SmtpConfiguration
    {
        [DataMember] public string Host { get; set; }
        [DataMember] public int Port { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string FromAddress { get; set; }
        /// <summary>How long to wait before a failed mail is sent again.</summary>
        [DataMember] public int NextRetryTimeoutMsc { get; set; }
        [DataMember] public int SendingTimeoutMsc { get; set; }
    }

    /// <summary>
    /// A test mail could not be sent; the message tells why.
    /// </summary>
    [Serializable]
    public class TestNotificationException : Exception
    {
        public TestNotificationException(string message) : base(message)
        {
        }

        protected TestNotificationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
