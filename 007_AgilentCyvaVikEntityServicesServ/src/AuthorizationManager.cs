/*
 * Decides whether the caller may act on a data object, and throws an authorization error when it
 * may not. CheckPermissions is the entry point. For a technical session it treats the session's
 * object as an instrument controller, checks that this controller really controls the instrument,
 * then allows only the fixed technical permission set. For any other session it asks the security
 * service about the current user. The Permission overloads drop null entries and forward their
 * references to the PermissionRef methods, so a list holding only nulls counts as empty and
 * passes.
 */
using System;
using System.Data;
using System.Linq;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public class AuthorizationManager
	{
		#region Fields
		private UnderlyingServices _services;

		private WellKnownPermissions _permission;

		private DataObjectConverter _doConverter;
		#endregion // Fields

		#region Constructor


		public AuthorizationManager(UnderlyingServices services, 
			WellKnownPermissions permissions, DataObjectConverter doConverter)
		{
			_services = services;
			_permission = permissions;
			_doConverter = doConverter;
		}



		#endregion // Constructor


		#region Public methods

		/// <summary>
		/// A controller is granted only instrument viewing; asking for any other permission makes
		/// the controller check fail.
		/// </summary>
		private PermissionRef[] GetTechnicalPermissions()
		{
			return new[] {_permission.Instrument_View.Reference};
		}

		/// <summary>
		/// Checks if User has all specified permission. Empty or null permissions collection always returns true.
		/// </summary>
		public bool DoesUserHavePermissions(DataObjectRef doRef, UserRef userRef, params PermissionRef[] permissions)
		{
			// This is checked before the user, so an empty request passes even when there is no
			// user.
			if (permissions == null || permissions.Length == 0)
			{
				return true;
			}
			if (UserRef.IsNullOrEmpty(userRef))
			{
				return false;
			}
			
			return _services.SecurityService.DoesUserHavePermissions(doRef, userRef, permissions);
		}

		public bool DoesControllerHavePermissions(
			DataObjectRef controllerRef, DataObjectRef instRef, params PermissionRef[] permissions)
		{
			if (permissions == null || permissions.Length == 0)
			{
				return true;
			}
			if (DataObjectRef.IsNullOrEmpty(instRef))
			{
				return false;
			}
			try
			{
				// Looks up the controller recorded for the instrument, with
				// GetControllerOfInstrument supplied as the loader; it must equal the caller's
				// controller reference.
				var realController = new ControllersCache()
					.TryGetControllerForInstrument(instRef, GetControllerOfInstrument);
				if (!Equals(realController, controllerRef))
				{
					return false;
				}
			}
			catch (DataObjectNotFoundException)
			{
				// A missing instrument, or a reference to an object that is not an instrument,
				// counts as a refusal rather than an error.
				return false;
			}
			catch (WrongDataObjectTypeException)
			{
				return false;
			}

			var techPermissions = GetTechnicalPermissions();

			// Every requested permission must be in the technical set: [Instrument_View] passes,
			// while [Instrument_View, X] fails.
			return permissions.All(p => techPermissions.Contains(p));

		}

		private DataObjectRef GetControllerOfInstrument(DataObjectRef instRef)
		{
			var instrumentDO = _services.DataObjectService.GetDataObjectByRef(instRef);
			var instrument = _doConverter.ConvertFromDataObject<Instrument>(instrumentDO);
			return instrument.InstrumentController;
		}


		public bool DoesControllerHavePermissions(DataObjectRef controllerRef, DataObjectRef instRef, 
			params Permission[] permissions)
		{
			// Null permissions are skipped; if every entry is null the array is empty and the call
			// returns true.
			var permissionRefs = permissions.Where(p => p != null).Select(p => p.Reference).ToArray();
			return DoesControllerHavePermissions(controllerRef, instRef, permissionRefs);
		}

		public bool DoesUserHavePermissions(DataObjectRef doRef, params Permission[] permissions)
		{
			var requiredPermissions = permissions.Where(p => p != null).Select(p => p.Reference).ToArray();
			// The user checked is always the session's current user.
			return DoesUserHavePermissions(doRef, _services.Session.CurrentUserRef, requiredPermissions);
		}

		public void CheckPermissions(DataObjectRef doRef, params Permission[] permissions)
		{
			if (permissions.Length == 0)
			{
				return;
			}

			if (_services.Session.IsTechnical)
			{
				// check technical user rights, because controller don't have user permissions
				var technicalRef = _services.Session.CurrentObjectRef;
				if (DoesControllerHavePermissions(technicalRef, doRef, permissions))
				{
					return;
				}
			}
			else if (DoesUserHavePermissions(doRef, permissions))
			{
				return;
			}

			// Permission names are joined with commas inside brackets, e.g. "[A, B]", and fill the
			// placeholder of the resource message.
			var nonNullPermissions = permissions.Where(p => p != null);
			var permissionsString = "[" + string.Join(", ", nonNullPermissions.Select(p => p.Name).ToArray()) + "]";
			var message = string.Format(Errors.UserDoesNotHavePermissions, permissionsString);
			throw new Security.AuthorizationException(message);
		}

		public void CheckPermissions(DataObjectInfo dObj, params Permission[] permissions)
		{
			CheckPermissions(dObj.Reference, permissions);
		}

		#endregion // Public methods
	}
}
