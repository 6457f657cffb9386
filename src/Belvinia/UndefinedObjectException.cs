namespace Belvinia
{
    /// <summary>
    /// You attempted to access an undefined object by using its ID.
    /// </summary>
    public class UndefinedObjectException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Type and Status are fixed by the constants below, whatever the server sent.
        /// </summary>
        public UndefinedObjectException(string title, string details = null) : base(title, details) { }

        /// <summary>
        /// Constant type, matched in BaseException._fromData.
        /// </summary>
        public const string TYPE = "/undefined-object";
        public override string Type { get { return TYPE; } }

        public const uint STATUS = 404;
        public override uint Status { get { return STATUS; } }
        #endregion
    }
}
