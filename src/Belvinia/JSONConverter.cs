/*
 * Wraps the LitJson mapper for the SDK. Init registers importers and exporters for int-to-string
 * and DateTime conversion, and must run before those conversions are needed. ToObject rethrows any
 * mapper failure as JSONDeserializationException, and ToObjectOrDefault turns that exception into
 * a callback plus a default value. ToJSON(BaseException) writes the keys that
 * BaseException.FromDictionary and JSONException read back. ToJSONFromEntities assembles a JSON
 * array by hand from each entity's own JSON.
 */
namespace Belvinia
{
    using System.Collections.Generic;
    using LitJson;
    using System;
    using Belvinia.Entities;
    using System.Text;
    using System.Globalization;

    public static class JSONConverter
    {
        static public void Init()
        {
            Log.Debug("using lit");

            // Lets a JSON number fill a string property, for example 42 becomes "42".
            JsonMapper.RegisterImporter<int, string>(input => input.ToString());
            // DateTime.Parse follows the current culture and throws FormatException on bad text,
            // which ToObject then wraps.
            JsonMapper.RegisterImporter<string, DateTime?>(input => DateTime.Parse(input));
            JsonMapper.RegisterImporter<string, DateTime>(input => DateTime.Parse(input));

            // A null DateTime? is written as JSON null, and a set value is written through the
            // same "s" formatting as plain DateTime.
            JsonMapper.RegisterExporter<DateTime?>((input, writer) => {
                if (input == null)
                {
                    writer.Write(null as string);
                }
                else
                {
                    writer.Write(_exportDateTime((DateTime)input));
                }
            });
            JsonMapper.RegisterExporter<DateTime>((input, writer) => writer.Write(_exportDateTime(input)));
        }

        /// <summary>
        /// Deserialize a JSON string to an appropriate object.
        /// 
        /// In case the deserialization fails for any reason, an exception will be thrown.
        /// </summary>
        /// <typeparam name="T">The type to return.</typeparam>
        /// <param name="jsonString">Json string.</param>
        static public T ToObject<T>( string jsonString )
        {
            try
            {
                return JsonMapper.ToObject<T>(jsonString);
            }
            catch ( Exception ex )
            {
                // The message embeds the whole JSON text and the inner exception's text, and the
                // original exception is kept as InnerException.
                throw new JSONDeserializationException(string.Format("Failed to deserialize JSON to object of type: {0}. JSON: {1}: Inner Exception {2}",
                                typeof(T).ToString(), jsonString, ex.ToString()), ex);
            }
        }

        /// <summary>
        /// Only JSONDeserializationException is caught, which ToObject throws for any mapper
        /// failure. After the callback, default(T) is returned, which is null for reference types
        /// and 0 for numbers.
        /// </summary>
        static public T ToObjectOrDefault<T>( string jsonString, Action<Exception> errorCallback )
        {
            try
            {
                return JSONConverter.ToObject<T>(jsonString);
            }
            catch (JSONDeserializationException jex)
            {
                CallbackTools.NotifyError(jex, errorCallback);
            }

            return default(T);
        }

        static public string ToJSON (BaseException exception)
        {
            var dict = new Dictionary<string, object> ();
            // Type and Status go through the virtual properties, so subclasses write their own
            // constants. Status is always written as a uint, while the optional strings are left
            // out when null, matching FromDictionary's ContainsKey checks.
            dict [ "type" ]    = exception.Type;
            dict [ "status" ]  = exception.Status;
            if ( exception.Details != null )
                dict [ "details" ] = exception.Details;
            if ( exception.Error != null )
                dict [ "error" ]   = exception.Error;
            if ( exception.Title != null )
                dict [ "title" ]   = exception.Title;
            if ( exception.Message != null )
                dict [ "message" ] = exception.Message;

            return ToJSON (dict);
        }

        static public string ToJSON ( object obj )
        {
            return JsonMapper.ToJson(obj);
        }

        /// <summary>
        /// Each entity's ToJSONSkipNulls text is appended with a trailing comma, and the last comma
        /// is then replaced by "]". For example, two entities A and B give "[A,B," and then
        /// "[A,B]".
        /// </summary>
        static public string ToJSONFromEntities<TEntity>(IEnumerable<TEntity> obj) where TEntity : Entity
        {
            var jsonString = new StringBuilder();

            jsonString.Append("[");

            foreach ( var o in obj )
            {
                jsonString.Append(o.ToJSONSkipNulls());
                jsonString.Append(",");
            }

            // A length of 1 means only "[" was written, because the sequence was empty, so the
            // result is "[]" with no comma to replace.
            if ( jsonString.Length == 1 )
                jsonString.Append("]");
            else
                jsonString.Replace(",", "]", jsonString.Length - 1, 1);

            return jsonString.ToString();
        }

        static private string _exportDateTime( DateTime dt )
        {
            // The "s" pattern with the invariant culture gives year-month-day, "T", then hours,
            // minutes and seconds. It has no fractional seconds and no offset, so sub-second
            // precision and the DateTime's Kind are not kept.
            return dt.ToString("s", CultureInfo.InvariantCulture);
        }
    }
}
