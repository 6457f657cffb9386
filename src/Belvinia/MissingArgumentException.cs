namespace Belvinia
{
    /// <summary>
    /// One of the required arguments was not passed with the requested operation. The details of this exception can further elaborate on which argument was missing.
    /// </summary>
    public class MissingArgumentException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Type and Status are fixed by the constants below, whatever the server sent.
        /// </summary>
        public MissingArgumentException(string title, string details = null) : base(title, details) { }

        public const string TYPE = "/missing-argument";
        public override string Type { get { return TYPE; } }

        /// <summary>
        /// Shares 400 with InvalidArgumentException, so only the type string selects this class.
        /// </summary>
        public const uint STATUS = 400;
        public override uint Status { get { return STATUS; } }
        #endregion
    }
}
