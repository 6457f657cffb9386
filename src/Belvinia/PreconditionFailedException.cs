namespace Belvinia
{
    /// <summary>
    /// A precondition required by the requested operation was not satisfied.
    /// </summary>
    public class PreconditionFailedException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Type and Status are fixed by the constants below, whatever the server sent.
        /// </summary>
        public PreconditionFailedException (string title, string details = null) : base(title, details) { }

        /// <summary>
        /// Constant type, matched in BaseException._fromData.
        /// </summary>
        public const string TYPE = "/precondition-failed";
        public override string Type { get { return TYPE; } }

        public const uint STATUS = 412;
        public override uint Status { get { return STATUS; } }
        #endregion
    }
}
