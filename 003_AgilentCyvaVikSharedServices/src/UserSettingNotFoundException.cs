/*
 * Reports a missing user setting. It derives from the root type rather than from the not-found
 * base, so a handler for that base does not catch it.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class UserSettingNotFoundException : SharedServicesException
    {
        public UserSettingNotFoundException()
        {
        }

        public UserSettingNotFoundException(string message) : base(message)
        {
        }

        public UserSettingNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public UserSettingNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
