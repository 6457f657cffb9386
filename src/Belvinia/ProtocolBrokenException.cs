/*
 * Plain Exception subtype with the three standard constructors. It does not derive from
 * BaseException, so it carries no server fields and is not caught by handlers for BaseException.
 */
using System;

namespace Belvinia
{
    public class ProtocolBrokenException : Exception
    {
        #region Constructor
        public ProtocolBrokenException() : base() { }

        public ProtocolBrokenException(string message) : base(message) { }

        public ProtocolBrokenException(string message, Exception inner) : base(message, inner) { }
        #endregion
    }
}
