/*
 * Signals that JSON text could not be mapped to the requested type. JSONConverter.ToObject throws
 * it with the mapper's exception as inner, and ToObjectOrDefault catches it.
 */
using System;

namespace Belvinia
{
    public class JSONDeserializationException : Exception
    {
        #region Constructor
        public JSONDeserializationException() : base() { }

        public JSONDeserializationException(string message) : base(message) { }

        public JSONDeserializationException(string message, Exception inner) : base(message, inner) { }
        #endregion
    }
}
