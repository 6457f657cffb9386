namespace Belvinia
{
    /// <summary>
    /// The argument passed with the requested operation is invalid.  The details of this exception can further elaborate about what may be wrong with the argument.
    /// </summary>
    public class InvalidArgumentException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Type and Status are fixed by the constants below, whatever the server sent.
        /// </summary>
        public InvalidArgumentException(string title, string details = null) : base(title, details) { }

        /// <summary>
        /// Constant type, matched in BaseException._fromData. Status 400 alone also maps here.
        /// </summary>
        public const string TYPE = "/invalid-argument";
        public override string Type { get { return TYPE; } }

        public const uint STATUS = 400;
        public override uint Status { get { return STATUS; } }
        #endregion
    }
}
