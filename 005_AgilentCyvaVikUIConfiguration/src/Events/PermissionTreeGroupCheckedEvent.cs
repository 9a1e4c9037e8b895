/*
 * Declares an event type with a PermissionTreeElement payload and no members of its own.
 */
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles;
using Agilent.CyvaVik.UI.Infrastructure.Events;

namespace Agilent.CyvaVik.UI.Configuration.Events
{
	public class PermissionTreeGroupCheckedEvent : Event<PermissionTreeElement>
	{
	}
}
