/*
 * Plain Exception subtype with the three standard constructors. Because it sits outside the
 * BaseException hierarchy, handlers for server error types do not catch it.
 */
using System;

namespace Belvinia
{
    public class ServerUnreachableException : Exception
    {
        #region Constructor
        public ServerUnreachableException() : base() { }

        public ServerUnreachableException(string message) : base(message) { }

        public ServerUnreachableException(string message, Exception inner) : base(message, inner) { }
        #endregion
    }
}
