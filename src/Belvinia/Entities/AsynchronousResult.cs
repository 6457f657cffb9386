using Belvinia.Request;

namespace Belvinia.Entities {
    /// <summary>
    /// Result of asynchronous operation
    /// </summary>
    public class AsynchronousResult : Entity {
        /// <summary>
        /// Compared as strings against status.
        /// </summary>
        public static class Statuses {
            public const string PENDING = "pending";
            public const string ERROR = "error";
            public const string READY = "ready";
        }

        /// <summary>
        /// Operation status, which can be
        /// * pending, if operation is still in process. In that case further queries to this status URL must be done;
        /// * ready, indicate that asynchronous operation has completed successfully. Tokens for resource are also provided ;
        /// * error, if an error occurred during execution.Usually in this case, it is enough to recall the API to restart the operation.
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// URL which is accessible when status is ready.
        /// </summary>
        public string location { get; set; }
        /// <summary>
        /// If defined, contains API error code triggered while executing the query.
        /// </summary>
        public BaseException.JSONException error { get; set; }

        /// <summary>
        /// No identifier: ID always reads null and assignments are ignored.
        /// </summary>
        [JsonIgnore]
        public override string ID { get { return null; } set { } }
        [JsonIgnore]
        public BaseException Error {
            get { return BaseException.FromJSONException(error); }
        }
    }
}
