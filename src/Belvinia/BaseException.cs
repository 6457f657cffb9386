/*
 * Turns server error responses into typed exceptions. FromResponse parses a JSON body into a
 * dictionary and hands it to FromDictionary. FromDictionary reads the fields and passes them to
 * _fromData, and FromJSONException does the same from an already deserialized JSONException.
 * _fromData picks a subclass by the "type" string first, then by HTTP status, and only then builds
 * a plain BaseException. If the body cannot be parsed or read, FromResponse returns an
 * InternalServerError carrying the raw body and the caller's status code instead of throwing.
 */
namespace Belvinia
{
    using System.Collections.Generic;
    using System;
    using LitJson;

    /// <summary>
    /// Provides streamlined access to exceptions thrown by BelviNia Server.
    /// Difference between BaseException and Exception is that BaseExceptions carry more information and are obtained
    /// from server
    /// </summary>
    public class BaseException : Exception
    {
        #region Constructor
        /// <summary>
        /// Type and Status are left at null and 0 here. The typed subclasses that call this
        /// constructor override those virtual properties with their own constants.
        /// </summary>
        public BaseException(string title, string details = null, string error = null, string message = null)
        {
            this.Title = title;
            this.Details = details;
            this.Error = error;
            // This runs after the field initializer, so passing null replaces string.Empty and
            // Message then returns null.
            this.message = message;
        }

        public BaseException( string type, uint status, string title, string details = null, string error = null, string message = null )
        {
            this.Type    = type;
            this.Title   = title;
            this.Status  = status;
            this.Details = details;
            this.Error   = error;
            this.message = message;
        }
        #endregion



        #region Properties
        /// <summary>
        /// URI of server exception type
        /// </summary>
        public virtual string Type { get; private set; }

        /// <summary>
        /// HTTP status code
        /// </summary>
        public virtual uint Status { get; private set; }

        /// <summary>
        /// Human-readable title
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Human-readable details which can include error details specific to occurrence of this exception
        /// </summary>
        public string Details { get; private set; }

        /// <summary>
        /// ID of errors on server. Can be empty
        /// </summary>
        public string Error { get; private set; }

        private string message = string.Empty;

        /// <summary>
        /// Description of the exception
        /// </summary>
        public override string Message
        {
            get
            {
                // Only the server-supplied message is returned, never the base Exception text,
                // since the base constructor is called without a message.
                return message;
            }
        }
        #endregion

        /// <summary>
        /// Any failure inside the try is caught and turned into an InternalServerError whose
        /// details hold the raw body and whose Status is statusCode. That includes invalid JSON, a
        /// missing "type", "title" or "status" key, or a non-string value.
        /// </summary>
        static public BaseException FromResponse( string body, uint statusCode )
        {
            try
            {
                var jsonData = JSONConverter.ToObject<Dictionary<string, object>>(body);

                return FromDictionary(jsonData);
            }
            catch ( Exception ex )
            {
                return new InternalServerError("Protocol-breaking Internal Server Error",
                                               "Could not fetch JSON error response: Response body: " + body,
                                               statusCode,
                                               ex.ToString(),
                                               ex.Message);
            }
        }

        static public BaseException FromDictionary( IDictionary<string, object> jsonData )
        {
            // "type", "title" and "status" are required, because the indexer throws when a key is
            // absent. "details", "error" and "message" are optional and stay null when missing.
            string type = (string)jsonData[ "type" ];
            string title = (string)jsonData[ "title" ];
            string details = null;
            if ( jsonData.ContainsKey("details") )
            {
                details = (string) jsonData[ "details" ];
            }
            // Convert.ToUInt32 accepts any boxed numeric the parser produced, for example an int
            // 404 becomes 404u. A negative value throws OverflowException.
            uint status = Convert.ToUInt32(jsonData[ "status" ]);
            string error = null;
            if ( jsonData.ContainsKey("error") )
            {
                error = (string)jsonData[ "error" ];
            }
            string msg = null;
            if (jsonData.ContainsKey("message"))
            {
                msg = (string)jsonData["message"];
            }

            return _fromData(type, title, details, status, error, msg);
        }

        /// <summary>
        /// Rebuilds an exception from the object form of what JSONConverter.ToJSON(BaseException)
        /// writes, then applies the same subclass selection as FromDictionary.
        /// </summary>
        static public BaseException FromJSONException( JSONException jsonException )
        {
            string type    = jsonException.type;
            string title   = jsonException.title;
            string details = jsonException.details;
            uint   status  = jsonException.status;
            string error   = jsonException.error;
            string message = jsonException.message;

            return _fromData(type, title, details, status, error, message);
        }

        /// <summary>
        /// Reconstructs a BaseException after is has been serialized (e.g. for transferring from a background thread to the main thread).
        /// </summary>
        public class JSONException
        {
            public JSONException() { }

            /// <summary>
            /// The lower-case names match the keys JSONConverter.ToJSON(BaseException) emits, so a
            /// name-matching mapper can fill these properties.
            /// </summary>
            public string type { get; set; }

            public uint status { get; set; }

            public string title { get; set; }

            public string details { get; set; }

            public string error { get; set; }

            public string message { get; set; }
        }

        /// <summary>
        /// Returns a string that represents the server exception.
        /// </summary>
        public override string ToString()
        {
            // Null members format as empty text. For example, Title "Not found", Status 404 and no
            // details, error or message gives "Not found (404) Details:" followed by three spaces.
            return string.Format("{0} ({1}) Details: {2} {3} {4}", Title, Status, Details, Error, Message );
        }

        static BaseException _fromData(string type, string title, string details, uint status, string error, string message)
        {
            switch (type)
            {
            // A type match wins over status. Most subclasses receive only title and details, so
            // the error, message and passed status are dropped and Status comes from the subclass
            // constant. InternalServerError alone keeps status, error and message.
            case InvalidOperationException.TYPE: return new InvalidOperationException(title, details);
            case IllegalAccessException.TYPE: return new IllegalAccessException(title, details);
            case InvalidArgumentException.TYPE: return new InvalidArgumentException(title, details);
            case MissingArgumentException.TYPE: return new MissingArgumentException(title, details);
            case UndefinedObjectException.TYPE: return new UndefinedObjectException(title, details);
            case ServerIsBusyException.TYPE: return new ServerIsBusyException(title, details);
            case PreconditionFailedException.TYPE: return new PreconditionFailedException (title, details);
            case InternalServerError.TYPE: return new InternalServerError(title, details, status, error, message);
            default: break;
            }

            // Reached when type is null or unrecognized, for example type "/x" with status 404
            // yields UndefinedObjectException. Status 400 maps to InvalidArgumentException, never
            // MissingArgumentException.
            switch (status)
            {
            case 405: return new InvalidOperationException  (title, details);
            case 403: return new IllegalAccessException     (title, details);
            case 400: return new InvalidArgumentException   (title, details);
            case 404: return new UndefinedObjectException   (title, details);
            case 503: return new ServerIsBusyException      (title, details);
            case 412: return new PreconditionFailedException(title, details);
            default: break;
            }

            // Any other combination, such as an unknown type with status 500, becomes a plain
            // BaseException that keeps all six values.
            return new BaseException(type, status, title, details, error, message);
        }

        /// <summary>
        /// Because this derives from JSONDeserializationException, handlers that catch that type
        /// also catch this one.
        /// </summary>
        public class ExceptionDeserializationException : JSONDeserializationException
        {
            #region Constructor
            public ExceptionDeserializationException() : base() { }

            public ExceptionDeserializationException(string message) : base(message) { }

            public ExceptionDeserializationException(string message, Exception inner) : base(message, inner) { }
            #endregion
        }
    }
}
