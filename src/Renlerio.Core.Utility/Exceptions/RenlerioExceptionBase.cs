/*
 * Abstract base for this project's exceptions, derived from ApplicationException. Each constructor
 * passes the message and inner exception straight to the base, and only subclasses can call them.
 */
using System;

namespace Renlerio.Core.Utility
{
    public abstract class RenlerioExceptionBase : ApplicationException
    {
        protected RenlerioExceptionBase()
        {
        }

        protected RenlerioExceptionBase(string message)
            : base(message)
        {
        }

        protected RenlerioExceptionBase(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
