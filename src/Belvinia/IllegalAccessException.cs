namespace Belvinia
{
    /// <summary>
    /// You have insufficient privileges to perform the requested operation.
    /// </summary>
    public class IllegalAccessException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Type and Status are fixed by the constants below, whatever the server sent.
        /// </summary>
        public IllegalAccessException(string title, string details = null) : base(title, details) { }

        /// <summary>
        /// Constant type, matched in BaseException._fromData.
        /// </summary>
        public const string TYPE = "/illegal-access";
        public override string Type { get { return TYPE; } }

        public const uint STATUS = 403;
        public override uint Status { get { return STATUS; } }
        #endregion
    }
}
