/*
 * Carries the caller's identity for one service session: a ticket plus remote host and application
 * names. The ticket is either a user ticket or a data-object (technical) ticket; the typed
 * properties cast it with as, so the non-matching one reads null and the ref properties fall back
 * to their Empty values.
 */
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Communication;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public class SessionInfo
	{
		private readonly Ticket _ticket;
		private readonly string _remoteHost;
		private readonly string _remoteApplication;


		public SessionInfo()
		{
			// With no caller info, host and application become empty strings rather than null.
			var callerInfo = CallerInfo.Instance;
			if (callerInfo != null)
			{
				_remoteHost = callerInfo.HostName;
				_remoteApplication = callerInfo.ApplicationName;
			}
			else
			{
				_remoteHost = _remoteApplication = string.Empty;
			}

			_ticket = Security.TrustedConnection.CurrentTicket;
		}

		public SessionInfo(Ticket ticket, string remoteHost, string remoteApplication)
		{
			_ticket = ticket;
			_remoteHost = remoteHost;
			_remoteApplication = remoteApplication;
		}


		public string RemoteHost
		{
			get { return _remoteHost; }
		}

		public string RemoteApplication
		{
			get { return _remoteApplication; }
		}

		public UserTicket UserTicket
		{
			get { return _ticket as UserTicket; }
		}

		public DataObjectTicket TechnicalTicket
		{
			get { return _ticket as DataObjectTicket; }
		}

		public bool IsTechnical
		{
			get { return TechnicalTicket != null; }
		}

		public UserRef CurrentUserRef
		{
			get { return UserTicket == null ? UserRef.Empty : UserTicket.User; }
		}

		public DataObjectRef CurrentObjectRef
		{
			// Wraps the technical ticket's DataObjectId in a new reference on each read.
			get { return TechnicalTicket == null ? DataObjectRef.Empty : new DataObjectRef(TechnicalTicket.DataObjectId); }
		}
	}
}
