/*
 * Describes a query for the services: filters keyed by property name, free-text searches, joins,
 * paging and a single sort field. Each constructor leaves all three collections non-null, either
 * taking one collection from the caller or creating empty ones. FilterCollection.FromEntity builds
 * filters from an entity's non-null values. It flattens any PropertyCollection-valued entry into
 * top-level keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Belvinia.Entities;

namespace Belvinia {
    public class Criteria {
        public Criteria() {
            Filters = new FilterCollection();
            Searches = new SearchCollection();
            Joins = new JoinCollection();
        }

        public Criteria(FilterCollection filterCollection) {
            Filters = filterCollection;
            Searches = new SearchCollection();
            Joins = new JoinCollection();
        }
        
        public Criteria(SearchCollection searchCollection) {
            Filters = new FilterCollection();
            Searches = searchCollection;
            Joins = new JoinCollection();
        }

        public FilterCollection Filters { get; set; }
        
        public SearchCollection Searches { get; set; }
        
        /// <summary>
        /// Limit and Offset are nullable so that paging can be left unset; their uint type keeps
        /// them non-negative.
        /// </summary>
        public uint? Limit { get; set; }
        
        public uint? Offset { get; set; }
        
        public Ord? OrderBy { get; set; }

        public JoinCollection Joins { get; set; }

        #region Filter
        
        /// <summary>
        /// A filter built by FromValue or FromEntity has a null Operator, since neither of them
        /// sets one.
        /// </summary>
        public struct Filter {
            public object Value { get; set; }

            public Operators? Operator { get; set; }

            public Type PropertyCastType { get; set; }

            public static Filter FromValue(object value) {
                return new Filter() {
                    Value = value,
                };
            }

            /// <summary>
            /// The explicit values fix each operator's integer, with lesser_equals at 4 ahead of
            /// lesser at 5.
            /// </summary>
            public enum Operators : int {
                equals = 0,
                not_equals = 1,
                greater = 2,
                greater_equals = 3,
                lesser_equals = 4,
                lesser = 5
            }
        }
        
        public class FilterCollection : Dictionary<string, Filter> {
            public FilterCollection() : base() { }

            /// <summary>
            /// Uses ToDictionary(true), so null properties never become filters. The entries of a
            /// nested PropertyCollection are added under their own keys instead of the collection's
            /// key. A key that is already present makes Dictionary.Add throw.
            /// </summary>
            public static FilterCollection FromEntity(Entity entity, bool treatEmptyStringsAsNulls = false) {
                FilterCollection filters = new FilterCollection();
                var valueDict = entity.ToDictionary(true);

                foreach (KeyValuePair<string, object> kvp in valueDict) {
                    if(kvp.Value is PropertyCollection) {
                        foreach(KeyValuePair<string, object> propertyKVP in (kvp.Value as PropertyCollection)) {
                            _add(propertyKVP.Key, propertyKVP.Value, treatEmptyStringsAsNulls, ref filters);
                        }
                    } else {
                        _add(kvp.Key, kvp.Value, treatEmptyStringsAsNulls, ref filters);
                    }
                }
                return filters;
            }
            
            /// <summary>
            /// Adds a filter with no operator; Add throws if the key already exists.
            /// </summary>
            public void AddSimpleValueFilter(string key, object value) {
                Add(key, Filter.FromValue(value));
            }
            
            private static void _add(string key, object value, bool treatEmptyStringsAsNulls, ref FilterCollection filters) {
                // Skips a value only when treatEmptyStringsAsNulls is set and the value is a null
                // or empty string. For example, with the flag on, "" is skipped but "a" and 0 are
                // added.
                if(!treatEmptyStringsAsNulls || !(value is string) || !String.IsNullOrEmpty(value as string)) {
                    filters.Add(key, new Filter() {
                        Value = value
                    });
                }
            }
        }

        #endregion;

        /// Now should be name=search string
        public class SearchCollection : Dictionary<string, string> {
            public SearchCollection() : base() { }
        }

        public class JoinCollection : Dictionary<string, IEnumerable<string>> { 
            public JoinCollection() : base() { }
        }

        /// <summary>
        /// Names one field and a direction. OrderBy is nullable, so it is possible to request no
        /// sort at all.
        /// </summary>
        public struct Ord {
            public enum SortOrders {
                asc,
                desc
            }

            public string Field { get; set; }
            public SortOrders Order { get; set; }
            public Type PropertyCastType { get; set; }
        }
    }
}
