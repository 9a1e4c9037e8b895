/*
 * Kinds of notification target; Email is the only one defined.
 */
namespace Agilent.CyvaVik.SharedServices.Notification
{
	public enum NotificationTargetType
	{
		Email
	}
}
