/*
 * Two exception types whose constructors only forward their arguments down to
 * RenlerioExceptionBase. IntegratorUserNotifyException derives from UserNotifyException, so a
 * catch of UserNotifyException also catches it, while a handler can still target the subclass
 * alone.
 */
using System;

namespace Renlerio.Core.Utility
{
    public class UserNotifyException : RenlerioExceptionBase
    {
        public UserNotifyException() : base()
        {
        }

        public UserNotifyException(string message) : base(message)
        {
        }

        public UserNotifyException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class IntegratorUserNotifyException : UserNotifyException
    {
        public IntegratorUserNotifyException() : base() { }

        public IntegratorUserNotifyException(string message) : base(message) { }

        public IntegratorUserNotifyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
