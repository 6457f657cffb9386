namespace Belvinia
{
    using System.Collections.Generic;
    using System;
    using System.Linq;

    /// <summary>
    /// Header map with one value per name.
    /// </summary>
    public class HeaderCollection : Dictionary<String, String>
    {
        #region Constructor
        public HeaderCollection()
        {
        }
        #endregion


        /// <summary>
        /// Return a string representation of the HeaderCollection object.
        /// </summary>
        public override string ToString()
        {
            // Keys and values are inserted without escaping. Example output: {"A": "1","B": "2"}.
            return "{" +
                string.Join(",", this.Select(kv => string.Format("\"{0}\": \"{1}\"", kv.Key, kv.Value)).ToArray()) +
                "}";
        }

        /// <summary>
        /// Merge the caller HeaderCollection with another one.
        /// 
        /// All additional header will be added to the caller HeaderCollection: If the
        /// target already contains a value for a passed key, it will be overriden.
        /// </summary>
        /// <param name="headers">The HeaderCollection to merge with.</param>
        public void MergeWithOther( HeaderCollection headers )
        {
            foreach ( KeyValuePair<string, string> kv in headers )
            {
                // Assignment by indexer, so duplicate keys take the incoming value instead of
                // throwing.
                this[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Create a HeaderCollection object from a generic .NET dictionary.
        /// </summary>
        /// <param name="dictionary">The .NET dictionary to create the HeaderCollection from.</param>
        static public HeaderCollection FromDictionary( IDictionary<string, List<string>> dictionary )
        {
            var headers = new HeaderCollection();
            foreach ( KeyValuePair<string, List<string>> kv in dictionary )
            {
                // Only the first value of each header is kept. An empty list yields null.
                headers[kv.Key] = kv.Value.FirstOrDefault();
            }


            return headers;
        }
    }
}
