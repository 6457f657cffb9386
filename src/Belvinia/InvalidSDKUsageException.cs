using System;

namespace Belvinia
{
    /// <summary>
    /// Exception type for when the SDK is called in a way it does not allow.
    /// </summary>
    public class InvalidSDKUsageException : Exception
    {
        #region Constructor
        public InvalidSDKUsageException() : base("Some of provided arguments had a null value, or do not meet Belvinia platform requirements") { }

        public InvalidSDKUsageException(string message) : base(message) { }

        public InvalidSDKUsageException(string message, Exception inner) : base(message, inner) { }
        #endregion
    }
}
