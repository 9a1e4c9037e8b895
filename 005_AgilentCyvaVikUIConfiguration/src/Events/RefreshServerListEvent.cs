/*
 * Declares an event type with an untyped object payload and no members.
 */
using Agilent.CyvaVik.UI.Infrastructure.Events;

namespace Agilent.CyvaVik.UI.Configuration.Events
{
	public class RefreshServerListEvent : Event<object>
	{
	}
}
