using System;

namespace Belvinia
{
    /// <summary>
    /// Exception type for when the SDK is called in a way it does not allow.
    /// This exception should be thrown in case of any client-side operation that does not match Belvinia specifications.
    /// </summary>
    public class InvalidSDKUsageException : Exception
    {
        #region Constructor
        /// <summary>
        /// Defaults to a generic message when thrown without a description.
        /// </summary>
        public InvalidSDKUsageException() : base("Some of provided arguments had a null value, or do not meet Belvinia platform requirements") { }

        public InvalidSDKUsageException(string message) : base(message) { }

        public InvalidSDKUsageException(string message, Exception inner) : base(message, inner) { }
        #endregion
    }
}
