using System;
using System.Linq;

namespace Agilent.CyvaVik.SharedServices.Security
{
	/// <summary>
	/// Represents an object which can participate in role 
	/// based security hierarchy defined by Security Service.
	/// </summary>
	public interface ISecurableObject
	{
		#region Properties

		/// <summary>
		/// ACL ID of the Securable Object.
		/// </summary>
		int AclId { get; }

		PermissionCollection EffectivePermissions { get; }

		Permission[] GetEffectivePermissionsForUser(User user);

		/// <summary>
		/// Returns the securable object from where the role assignments
		/// have been inherited. Returns ReferenceToSelf if the role
		/// assignments are unique for the object itself.
		/// </summary>
		ISecurableObject FirstUniqueAncestor { get; }

		/// <summary>
		/// Indicates whether the object (not its parents) has explicitly defined
		/// role assignments. Also returns TRUE if role assignments are defined for a child.
		/// </summary>
		bool HasUniqueRoleAssignments { get; }

		/// <summary>
		/// Role assignments defined for the object and all its direct children.
		/// </summary>
		RoleAssignmentCollection RoleAssignments { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Sets unique role assignments for this object. 
		/// Copies role assignments from a parent first. Role assignments, 
		/// defined for its parents are inaccessible after this method call.
		/// </summary>
		void BreakRoleInheritance();

		/// <summary>
		/// Deletes role assignments defined for the object, making it 
		/// to inherit role assignments from a parent. 
		/// </summary>
		void ResetRoleInheritance();

		/// <summary>
		/// Determine whether a current logged on user have specified permission.
		/// </summary>
		void CheckPermissions(params Permission[] permissions);

		/// <summary>
		/// Determines whether a current logged on user have specified permissions.
		/// </summary>
		bool DoesUserHavePermissions(params Permission[] permissions);

		/// <summary>
		/// Determines whether a user have specified permissions.
		/// </summary>
		bool DoesUserHavePermissions(User user, params Permission[] permissions);

		/// <summary>
		/// Invalidates effective permissions locally and requests effective permissions update from a service.
		/// </summary>
		void InvalidateSecurityInfo();

		#endregion
	}
}
