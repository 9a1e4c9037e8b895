/*
 * Maps the security service's answer to a password check onto the client's smaller set of results.
 */
using Server = Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Turns the security service's answer to a password check into the client's result.
    /// </summary>
    internal static class UserValidationResultExtension
    {
        public static UserValidationResult ToClientResult(this Server.UserValidationResult result)
        {
            switch (result)
            {
                // Valid and ValidButDifferent both give Success, so the client cannot tell them
                // apart.
                case Server.UserValidationResult.Valid:
                case Server.UserValidationResult.ValidButDifferent:
                    return UserValidationResult.Success;
                case Server.UserValidationResult.IsTemporarilyBlocked:
                    return UserValidationResult.TemporarilyBlocked;
                // Every other server value, including any that this switch does not name, is
                // reported as a wrong login or password.
                default:
                    return UserValidationResult.IncorrectLoginOrPassword;
            }
        }
    }
}
