/*
 * Describes a package Resource that is both tradeable and an added-value container, with its
 * payload in a nested Content holding an item list and a price list. Prices and AddedValues are
 * read-only views onto that Content and are null whenever content is null. ToDictionary adds
 * "content" after the Resource base keys, and Content writes "items" and "price". TypeInFilter
 * reports "ItemPackage".
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class ItemPackage : Resource, IAddedValueContainer, ITradeable
    {
        #region Constructor

        public ItemPackage()
        {

        }
        #endregion

        #region Properties
        public Content content { get; set; }

        [JsonIgnore()]
        public override string TypeInFilter { get { return "ItemPackage"; } }
        #endregion


        #region ITradeable implementation

        /// <summary>
        /// This is the same list reference as content.price, not a copy, so changes through it
        /// change the package.
        /// </summary>
        [JsonIgnore()]
        public System.Collections.Generic.List<Price> Prices { get { return this.content != null ? this.content.price : null; } }
        #endregion

        #region IAddedValueContainer implementation

        /// <summary>
        /// The IAddedValueContainer view is backed by content.items, the list serialized under the
        /// "items" key.
        /// </summary>
        [JsonIgnore()]
        public System.Collections.Generic.List<AddedValue> AddedValues { get { return this.content != null ? this.content.items : null; } }
        #endregion

        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            // Resource fields come from the base dictionary, and only "content" is added here.
            System.Collections.Generic.Dictionary<string, object> values = base.ToDictionary(skipNulls);

            this.AddValueToDictionary("content", this.content, skipNulls, ref values);

            return values;
        }

        #region Nested classes

        [System.Serializable]
        public class Content : Entity
        {
            #region Constructor
            public Content()
            {

            }
			#endregion

			#region Properties
            /// <summary>
            /// Exposed to callers through AddedValues, and written under "items" by ToDictionary
            /// below.
            /// </summary>
            public System.Collections.Generic.List<AddedValue> items { get; set; }

            public System.Collections.Generic.List<Price> price { get; set; }

            [JsonIgnore()]
            public override string ID
            {
                get { return null; }
                set { }
            }
			#endregion

            public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
            {
                // Builds from an empty dictionary, so ID, which always reads null, is never
                // written.
                System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

                this.AddValueToDictionary("items", this.items, skipNulls, ref values);
                this.AddValueToDictionary("price", this.price, skipNulls, ref values);

                return values;
            }
        }
        #endregion
    }
}
