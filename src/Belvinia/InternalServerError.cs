/*
 * Represents a server-side failure with a fixed type "/internal-error" and a status that defaults
 * to 500. Unlike the other typed exceptions, it keeps whatever status, error id and message it is
 * given.
 */
namespace Belvinia
{
    /// <summary>
    /// Some error occurred within the BelviNia Server.
    /// </summary>
    public class InternalServerError : BaseException
    {
        #region Constructor
        /// <summary>
        /// FromResponse passes the real HTTP status here. The status is stored locally because the
        /// base constructor used leaves BaseException.Status at 0.
        /// </summary>
        public InternalServerError(string title, string details = null, uint status = 500, string error = null, string message = null) : base(title, details, error, message)
        {
            this._status = status;
        }

        public const string TYPE = "/internal-error";
        public override string Type { get { return TYPE; } }

        /// <summary>
        /// Overrides the virtual Status so callers see the stored value rather than the base's 0.
        /// </summary>
        public override uint Status { get { return _status; } }

        private uint _status;
        #endregion
    }
}
