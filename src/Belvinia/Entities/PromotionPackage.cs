/*
 * Describes a promotion Resource whose nested Content holds a list of discounts and an optional
 * begin and end time. ToDictionary adds "content" on top of the Resource base keys, and Content
 * writes "discounts", "begin" and "end". TypeInFilter reports "PromotionPackage".
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities
{
    [System.Serializable]
    public class PromotionPackage : Resource
    {
        #region Constructor
        public PromotionPackage()
        {

        }
        #endregion

        #region Properties
        public Content content { get; set; }

        [JsonIgnore()]
        public override string TypeInFilter { get { return "PromotionPackage"; } }
        #endregion


        /// <summary>
        /// Keys from the Resource base come first, then the nested Content object under "content".
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            System.Collections.Generic.Dictionary<string, object> values = base.ToDictionary(skipNulls);

            this.AddValueToDictionary("content", this.content, skipNulls, ref values);

            return values;
        }

        #region Nested classes
        public class Content : Entity
        {
            #region Constructor
            public Content()
            {

            }
			#endregion

			#region Properties
            public System.Collections.Generic.List<Discount> discounts { get; set; }

            /// <summary>
            /// Nullable, so either bound may be absent. When mapped through JSONConverter, a set
            /// value is written in the invariant sortable "s" pattern and read back with
            /// DateTime.Parse.
            /// </summary>
            public System.Nullable<System.DateTime> begin { get; set; }

            public System.Nullable<System.DateTime> end { get; set; }

            [JsonIgnore()]
            public override string ID
            {
                get { return null; }
                set { }
            }
			#endregion

            /// <summary>
            /// Starts empty, so only the three payload keys appear, and the ID, which always reads
            /// null, is left out.
            /// </summary>
            public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
            {
                System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

                this.AddValueToDictionary("discounts", this.discounts, skipNulls, ref values);
                this.AddValueToDictionary("begin", this.begin, skipNulls, ref values);
                this.AddValueToDictionary("end", this.end, skipNulls, ref values);

                return values;
            }
        }
        #endregion
    }
}
