/*
 * Narrows role assignments to the roles of chosen subsystems. One method yields trimmed copies and
 * the other removes matching assignments from the live collection.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    using System.Collections.Generic;
    using System.Linq;

    using Agilent.CyvaVik.SharedServices;
    using Agilent.CyvaVik.SharedServices.Security;

    public static class RoleAssignmentCollectionExtension
    {
        public static IEnumerable<RoleAssignment> FilterBySubsystems(this RoleAssignmentCollection source, Subsystem[] subsystems)
        {
            foreach (var roleAssignment in source)
            {
                var filtedRoles = roleAssignment.Roles.Where(role => subsystems.Contains(role.Type));
                // A member with no role in the given subsystems is left out. For example, with
                // {Project}, a member holding a Project role and an Instrument role yields a copy
                // with only the Project role.
                if (filtedRoles != null && filtedRoles.Count() > 0)
                {
                    yield return new RoleAssignment(roleAssignment.Member, filtedRoles);
                }
            }
        }

        public static void ClearFiltered(this RoleAssignmentCollection source, Subsystem[] subsystems)
        {
            // The matches are copied to a list first, so nothing is removed while the query is
            // still walking source. An assignment is removed whole, even if it also holds roles of
            // unlisted subsystems.
            foreach (var roleAssignment in source.Where(assignment => assignment.Roles.Any(role => subsystems.Contains(role.Type))).ToList())
            {
                source.Remove(roleAssignment);
            }
        }
    }
}
