using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.Diagnostics;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using static Agilent.CyvaVik.SharedServices.Security.SecurityEntity;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents a change-tracking collection of role assignments.
    /// This can be used to grant or to revoke access for a securable object.
    /// </summary>
    public sealed class RoleAssignmentCollection : ChangeTrackingSet<RoleAssignment>
    {
        SecurableObject _owner;

        internal RoleAssignmentCollection(SecurableObject owner, IEnumerable<RoleAssignment> assignments)
            : base(FilterBySubsystem(owner, assignments), false, RoleAssignment.PrincipalIdComparer)
        {
            _owner = owner;
        }

        /// <summary>
        /// Adds a role assignment to this collection.
        /// </summary>
        /// <param name="assignment">The assignment to add.</param>
        /// <returns><c>true</c> if the assignment was added; <c>false</c> otherwise.</returns>
        /// <remarks>If an equal role assignment exist in this collection, the roles
        /// the roles are merged with the existing assignment.</remarks>
        public override bool Add(RoleAssignment assignment)
        {
            CheckAssignmentIsValid(assignment);
            var formerAssignment = GetFormerAssignment(assignment);
            if (formerAssignment != null)
                return formerAssignment.Roles.AddRange(assignment.Roles);
            else
                return base.Add(assignment);
        }

        /// <summary>
        /// Removes a role assignment from this collection.
        /// </summary>
        /// <param name="assignment">The assignment to remove.</param>
        /// <returns><c>true</c> if the assignment was removed; <c>false</c> otherwise.</returns>
        /// <remarks>If an equal role assignment exist in this collection, the roles
        /// are removed from the existing assignment.</remarks>
        public override bool Remove(RoleAssignment assignment)
        {
            CheckAssignmentIsValid(assignment);
            var formerAssignment = GetFormerAssignment(assignment);
            if (formerAssignment != null)
                return formerAssignment.Roles.RemoveRange(assignment.Roles);
            else
                return false;
        }

        /// <summary>
        /// Verifies that assigning this collection to the owning object does not lead to
        /// unexpected results. For example, warn the user when revoking the rigth to view
        /// the parent object will lead to a situation where she can no longer view the
        /// current object.
        /// </summary>
        /// <returns>The result of validating this collection.</returns>
        public ValidationResult Validate()
        {
            var assignmentsToAdd = GetAssignmentsToAdd().Where(IsVisibilityAssignment);
            var assignmentsToRemove = GetAssignmentsToRemove().Where(IsVisibilityAssignment);
            var newAssignments = GetCurrentAssignments().Except(assignmentsToAdd).Where(IsVisibilityAssignment);
            var newPrincipalIds = (from pr in newAssignments select pr.Principal).Distinct(Principal.IdComparer);
            // if principal gets added view permission, then he might lose access to parent
            var principalIdsMissingParent = (from pr in assignmentsToAdd select pr.Principal).Distinct(Principal.IdComparer).Except(newPrincipalIds, Principal.IdComparer);
            // if principal looses view permission then he might lose access to children
            var principalIdsMissingChild = (from pr in assignmentsToRemove select pr.Principal).Distinct(Principal.IdComparer).Except(newPrincipalIds, Principal.IdComparer);
            foreach (var principal in principalIdsMissingParent)
            {
                var blockingDataObject = _owner.ValidateForAddingViewPermission(principal);
                if (blockingDataObject != null)
                    return new ValidationResult(ValidationWarningType.InaccessibleParent, blockingDataObject.Id);
            }
            foreach (var principal in principalIdsMissingChild)
            {
                var blockingDataObject = _owner.ValidateForRemovingViewPermission(principal);
                if (blockingDataObject != null)
                    return new ValidationResult(ValidationWarningType.InaccessibleChild, blockingDataObject.Id);
            }
            return new ValidationResult();
        }

        bool IsVisibilityAssignment(PrincipalAndRole pr)
        {
            return _owner.IsVisibilityRole(pr.Role);
        }

        /// <summary>
        /// Saves the pending changes to the owning object.
        /// </summary>
        public void Save()
        {
            var assignmentsToAdd = GetAssignmentsToAdd();
            var assignmentsToRemove = GetAssignmentsToRemove();
            foreach (var assignment in assignmentsToAdd)
                _owner.GrantAccess(assignment);
            foreach (var assignment in assignmentsToRemove)
                _owner.RemoveAccess(assignment);
            ResetTracking();
            _owner.InvalidateSecurityInfo();
        }

        /// <inheritdoc />
        public override void ResetTracking()
        {
            base.ResetTracking();
            foreach (var assignment in this)
                assignment.Roles.ResetTracking();
        }

        IEnumerable<PrincipalAndRole> GetCurrentAssignments()
        {
            foreach (var assignment in this)
                foreach (var role in assignment.Roles)
                    yield return new PrincipalAndRole(assignment.Member, role);
        }

        IEnumerable<PrincipalAndRole> GetAssignmentsToAdd()
        {
            foreach (var assignment in AddedItems)
                foreach (var role in assignment.Roles)
                    yield return new PrincipalAndRole(assignment.Member, role);
            foreach (var assignment in this)
                foreach (var role in assignment.Roles.AddedItems)
                    yield return new PrincipalAndRole(assignment.Member, role);
        }

        IEnumerable<PrincipalAndRole> GetAssignmentsToRemove()
        {
            foreach (var assignment in this)
                foreach (var role in assignment.Roles.RemovedItems)
                    yield return new PrincipalAndRole(assignment.Member, role);
        }

        void CheckAssignmentIsValid(RoleAssignment assignment)
        {
            if (assignment == null)
                throw new ArgumentNullException("assignment");
            var rolesAreValid = assignment.Roles.All(GetTypeChecker(_owner.Subsystem));
            if (!rolesAreValid)
            {
                var message = string.Format("Only roles with type '{0}' might be added to this collection.", _owner.Subsystem);
                throw new InvalidOperationException(message);
            }
        }

        RoleAssignment GetFormerAssignment(RoleAssignment assignment)
        {
            return this.SingleOrDefault(a => Comparer.Equals(a, assignment));
        }

        /// <summary>
        /// Reloads the current role assignments from the underlying owner.
        /// </summary>
        public void Refresh()
        {
            foreach (var assignment in this.ToArray())
                base.Remove(assignment);
            foreach (var assignment in _owner.LoadAssignments())
                base.Add(assignment);
            ResetTracking();
        }

        static IEnumerable<RoleAssignment> FilterBySubsystem(SecurableObject owner, IEnumerable<RoleAssignment> assignments)
        {
            return from a in assignments
                   select new { roles = a.Roles, assignment = a } into a
                   select new { filteredRoles = a.roles.Where(GetTypeChecker(owner.Subsystem)), assignment = a } into a
                   where a.filteredRoles.Count() > 0
                   select new RoleAssignment(a.assignment.assignment.Member, a.filteredRoles);
        }

        static Func<Role, bool> GetTypeChecker(Subsystem type)
        {
            return r => r.Type == type || r.Type == Subsystem.None;
        }
    }
}
