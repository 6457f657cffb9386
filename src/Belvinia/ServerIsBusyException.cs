namespace Belvinia
{
    /// <summary>
    /// BelviNia server is busy at the moment. This exception may contain additional information about when the server is expected to be available again.
    /// </summary>
    public class ServerIsBusyException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Type and Status are fixed by the constants below, whatever the server sent.
        /// </summary>
        public ServerIsBusyException(string title, string details = null) : base(title, details) { }

        /// <summary>
        /// Constant type, matched in BaseException._fromData.
        /// </summary>
        public const string TYPE = "/busy-error";
        public override string Type { get { return TYPE; } }

        public const uint STATUS = 503;
        public override uint Status { get { return STATUS; } }
        #endregion

    }
}
