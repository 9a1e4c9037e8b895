/*
 * Bundles the back-end services used for one session, creating each on first access and reusing it
 * afterwards. The data object service is built for the session's current user ref, the
 * entity-aware security service for the whole session and the bare security service for its user
 * ticket.
 */
using System;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Service;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.ActivityLog;
using Agilent.CyvaVik.ActivityLog.Service;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public class UnderlyingServices : IDisposable
	{
		private SessionInfo _session;

		private IDataObjectService _doService;
		private EntityAwareSecurityService _securityService;
		private ISecurityService _bareSecurityService;
		private IActivityLogService _activityLogService;


		public UnderlyingServices(SessionInfo session)
		{
			_session = session;
		}


		public SessionInfo Session
		{
			get { return _session; }
		}

		public IDataObjectService DataObjectService
		{
			get { return _doService ?? (_doService = new DataObjectService(Session.CurrentUserRef)); }
		}

		public EntityAwareSecurityService SecurityService
		{
			get { return _securityService ?? (_securityService = new EntityAwareSecurityService(Session)); }
		}

		public ISecurityService BareSecurityService
		{
			get { return _bareSecurityService ?? (_bareSecurityService = new SecurityService(Session.UserTicket)); }
		}

		public IActivityLogService ActivityLogService
		{
			get { return _activityLogService ?? (_activityLogService = new ActivityLogService()); }
		}

		/// <summary>
		/// Disposes only the security services that were actually created, and nulls them so a
		/// later access builds fresh ones.
		/// </summary>
		public void Dispose()
		{
			if (_securityService != null)
			{
				_securityService.Dispose();
				_securityService = null;
			}

			if (_bareSecurityService != null)
			{
				((IDisposable)_bareSecurityService).Dispose();
				_bareSecurityService = null;
			}
		}
	}
}
