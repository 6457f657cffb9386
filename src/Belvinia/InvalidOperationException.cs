/*
 * Represents a server rejection of an unsupported operation with fixed type "/invalid-operation"
 * and status 405. BaseException._fromData builds it from either that type or that status.
 */
namespace Belvinia
{
    /// <summary>
    /// The operation you are requesting is not supported.
    /// </summary>
    public class InvalidOperationException : BaseException
    {
        #region Constructor
        public InvalidOperationException(string title, string details = null) : base(title, details) { }

        public const string TYPE = "/invalid-operation";
        public override string Type { get { return TYPE; } }

        /// <summary>
        /// The status is fixed at 405 whatever the response carried, since only title and details
        /// reach the constructor.
        /// </summary>
        public const uint STATUS = 405;
        public override uint Status { get { return STATUS; } }
        #endregion
    }
}
