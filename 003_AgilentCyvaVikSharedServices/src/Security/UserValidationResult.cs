/*
 * Outcomes of validating a user: Success, or one of three failure reasons.
 */
namespace Agilent.CyvaVik.SharedServices.Security
{
	public enum UserValidationResult
	{
		Success,
		IncorrectLoginOrPassword,
		UserIsDisabled,
		TemporarilyBlocked
	}
}
