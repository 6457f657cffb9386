/*
 * Builds URL query strings, either from a Criteria object or from a plain dictionary of values.
 * Each helper appends "key=value&" fragments to one shared StringBuilder. The Criteria overload
 * appends filters, searches, joins, limit, offset and order, in that order. Both public Generate
 * methods trim the single trailing '&' at the end. Values go through one converter: null becomes
 * "None", an empty string drops the entry, dates use the round-trip "o" format, booleans become
 * lowercase, and enumerables are comma-joined. Only spaces in strings and searches become "%20".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

using Belvinia.Entities;

namespace Belvinia
{   
	public class QueryStringFactory
	{
        public QueryStringFactory()
        {
        }

        
        /// <summary>
        /// Generates the specified query string.
        /// </summary>
        /// <returns>The query string.</returns>
        /// <param name="query">Query to generate the query string from.</param>
        /// <param name="ignoredFilterFields">Optionally, if you need to ignore specific filter fields, you can add them here.</param>
        public string Generate(Criteria query, ICollection<string> ignoredFilterFields = null)
        {
        	// Every helper leaves a trailing '&' after its fragment, so the builder always ends
        	// with '&' unless nothing was appended.
        	var queryStringBuilder = new StringBuilder();
        	
        	// A null ignoredFilterFields skips no filters; listed keys are left out entirely.
        	_generateAndAppendFromFilters(query.Filters, ignoredFilterFields, queryStringBuilder);
        	
        	_generateAndAppendFromSearches(query.Searches, queryStringBuilder );
        	
        	_generateAndAppendFromJoins(query.Joins, queryStringBuilder);
        	
        	// Limit and offset are appended only when they have a value. For example, Limit 10
        	// with Offset null adds just "limit=10&".
        	_generateAndAppendFromSimpleParameter<uint>( "limit", query.Limit, queryStringBuilder );
        	_generateAndAppendFromSimpleParameter<uint>( "offset", query.Offset, queryStringBuilder );
        	
        	_generateAndAppendFromOrderBy(query,queryStringBuilder);
        	
        	// Removes the final "&" sign
        	if(queryStringBuilder.Length > 0)
        		queryStringBuilder.Remove( queryStringBuilder.Length-1, 1);
        	
        	// For example, a filter "ord" = 0 with no operator or cast, plus Limit 5, yields
        	// "filter.ord=0&limit=5".
        	return queryStringBuilder.ToString ();
        }

        /// <summary>
        /// Generates the query string from an untyped dictionary as supplied by QueryStringification.AsDictionaryForQuery
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public string Generate(Dictionary<string, object> query)
        {
            var queryStringBuilder = new StringBuilder();

            foreach (var kv in query)
            {
                // Unlike filters, entries whose values convert to null (empty strings) are simply
                // skipped.
                var value = _typeToQueryStringValue(kv.Value);

                if ( value != null )
                    _generateAndAppendFromSimpleParameter(kv.Key, value, queryStringBuilder);
            }

            if (queryStringBuilder.Length > 0)
                queryStringBuilder.Remove(queryStringBuilder.Length - 1, 1);

            return queryStringBuilder.ToString();
        }

        //--- Private Methods ------------------------

        static void _generateAndAppendFromSimpleParameter<TModifier> (string modifierName, TModifier? parameter, StringBuilder sb ) where TModifier : struct
        {
            // A nullable with no value compares equal to null, so absent limits and offsets emit
            // nothing.
            if( null != parameter )
                sb.AppendFormat("{0}={1}&", modifierName, parameter.Value);
        }

        static void _generateAndAppendFromSimpleParameter(string modifierName, string parameter, StringBuilder sb)
        {
            if (null != parameter)
                sb.AppendFormat("{0}={1}&", modifierName, parameter);
        }
        
        /// <summary>
        /// Emits "order.{field}[.{cast}]={order}&amp;". For example, field "score" with an int cast
        /// gives "order.score.Integer=" followed by the Order value's text.
        /// </summary>
        static void _generateAndAppendFromOrderBy(Criteria query, StringBuilder sb)
        {
            if (query.OrderBy.HasValue)
            {
                var orderBy = query.OrderBy.Value;
                
                sb.AppendFormat("order.{0}", orderBy.Field);

                if (null != orderBy.PropertyCastType)
                {
                    var queryValue = _typeToQueryString(orderBy.PropertyCastType);

                    if (null != queryValue)
                        sb.AppendFormat(".{0}", queryValue);
                }

                sb.AppendFormat("={0}&", orderBy.Order);
            }
        }
        
        /// <summary>
        /// Only spaces are replaced; every other character passes through unchanged.
        /// </summary>
        static string _urlEncodeParameter(string value)
        {
			// WORKAROUND: Unity 4.3 iOS
			return value.Replace(" ", "%20");
		}

        /// <summary>
        /// Each filter becomes "filter.{key}[.{operator}][.{cast}]={value}&amp;". For example, key
        /// "level", greater_equals, int cast and value 3 give "filter.level.ge.Integer=3&amp;".
        /// </summary>
        static void _generateAndAppendFromFilters(Criteria.FilterCollection filters, ICollection<string> ignoredFilterFields, StringBuilder sb)
        {
            foreach (var kv in filters)
            {
                if (null != ignoredFilterFields && ignoredFilterFields.Contains(kv.Key))
                    continue;

                var filter = kv.Value;
                var value = filter.Value;

                value = _typeToQueryStringValue(value);
                
                // An empty string drops the whole filter, whereas a null value still emits "None".
                if (null == value)
                    continue;
                
                sb.AppendFormat("filter.{0}", kv.Key);

                if (filter.Operator.HasValue)
                {
                    var operatorQuery = _operatorToQueryString(filter.Operator.Value);

                    if (null != operatorQuery)
                        sb.AppendFormat(".{0}", operatorQuery);
                }

                if (null != filter.PropertyCastType)
                {
                    var queryValue = _typeToQueryString(filter.PropertyCastType);

                    if (null != queryValue)
                        sb.AppendFormat(".{0}", queryValue);
                }

                sb.AppendFormat("={0}&", value);
            }
        }
        
        /// <summary>
        /// Each join becomes "join.{key}=a,b&amp;". The comma after the last sublink is trimmed
        /// before the '&amp;' is added.
        /// </summary>
        static void _generateAndAppendFromJoins(Criteria.JoinCollection joins, StringBuilder sb)
        {
            foreach (var join in joins)
            {
                sb.AppendFormat( "join.{0}=", join.Key );
                
                foreach (var sublink in join.Value)
                {
                    sb.Append( sublink );
                    sb.Append( ",");
                }
                
                // remove last ','
                sb.Remove( sb.Length - 1, 1 );

                sb.Append( "&");
            }
        }

        /// <summary>
        /// Strings are checked before IEnumerable because a string is itself enumerable. Without
        /// that order, "abc" would come out as "a,b,c".
        /// </summary>
        private static string _typeToQueryStringValue(object value)
        {
            if (null == value)
                return "None";
            
            var stringValue = value as string;
            if (null != stringValue)
            {
                if (string.Empty == stringValue)
                    return null;
                
                return _urlEncodeParameter(stringValue);
            }
          
            // Casting a boxed non-DateTime with "as" yields a null nullable, so HasValue is false
            // and the checks fall through to the next type.
            var dateTimeValue = value as Nullable<DateTime>;
            if (dateTimeValue.HasValue)
            {           
                var infoDateString = dateTimeValue.Value.ToString("o");
                return infoDateString;
            }
            
            var boolValue = value as Nullable<bool>;
            if (boolValue.HasValue)
            {
                return boolValue.Value ? "true" : "false";
            }
            
            // Elements are converted recursively and comma-joined. For example, {"a", "", null}
            // becomes "a,,None", because the empty string converts to null and string.Join renders
            // null as empty.
            var enumerable = value as IEnumerable;
            if (null != enumerable)
            {
                var stringValues = new List<string>();

                foreach (var x in enumerable)
                { 
                    stringValues.Add(_typeToQueryStringValue(x));
                }

                return string.Join(",", stringValues.ToArray() );
            }
            
            // Any other type falls back to ToString, without space encoding.
            return value.ToString();
        }

        /// <summary>
        /// Null or empty searches are skipped rather than sent as "None". Remaining values have
        /// their spaces encoded.
        /// </summary>
        static void _generateAndAppendFromSearches(Criteria.SearchCollection searches, StringBuilder sb )
        {
            foreach (var kv in searches)
            {
                var value = kv.Value;

                if (!string.IsNullOrEmpty(value))
                {
                    value = _urlEncodeParameter(value);                     
                    sb.AppendFormat("search.{0}={1}&", kv.Key, value);
                }
            }
        }

        /// <summary>
        /// Operators not listed return null, so the filter gets no operator suffix.
        /// </summary>
        static string _operatorToQueryString(Criteria.Filter.Operators theOperator)
        {
            switch (theOperator)
            {
                case Criteria.Filter.Operators.equals:
                    return "e";
                case Criteria.Filter.Operators.greater:
                    return "g";
                case Criteria.Filter.Operators.greater_equals:
                    return "ge";
                case Criteria.Filter.Operators.lesser:
                    return "l";
                case Criteria.Filter.Operators.lesser_equals:
                    return "le";
                case Criteria.Filter.Operators.not_equals:
                    return "ne";
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Maps a cast type to its query name. Any unlisted type returns null, and callers then add
        /// no cast suffix.
        /// </summary>
        static string _typeToQueryString(Type type)
        {        	
            if (type == typeof(int))
                return "Integer";
            
            if (type == typeof(float))
                return "Float";
            
            if (type == typeof(DateTime))
                return "DateTime";
            
			if ( typeof(bool) == type )
                return "Boolean";

			// Matched by simple type name, so any type named UUID in any namespace qualifies.
			if ( "UUID" == type.Name )
                return type.Name; 

            return null;            
        }

	}
}
