/*
 * Declares an event type with a User payload and no members of its own.
 */
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Infrastructure.Events;

namespace Agilent.CyvaVik.UI.Configuration.Events
{
	public class UserCreatedEvent : Event<User>
	{
	}
}
