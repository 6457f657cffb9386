/*
 * Describes a tradeable item: a Resource whose payload sits in a nested Content entity with name,
 * description, a price list and an optional zero-quantity flag. ToDictionary adds one "content"
 * entry to the keys produced by the Resource base, and Content serializes its own four fields.
 * Prices exposes the content's price list for ITradeable, and TypeInFilter reports "Item".
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class Item : Resource, ITradeable
    {
        #region Constructor

        public Item()
        {

        }

        #endregion

        #region Properties
        public Content content { get; set; }

        [JsonIgnore()]
        public override string TypeInFilter { get { return "Item"; } }

        /// <summary>
        /// Returns null rather than an empty list when content is null, so callers must check.
        /// Otherwise it returns the content's own list reference.
        /// </summary>
        [JsonIgnore()]
        public System.Collections.Generic.List<Price> Prices { get { return this.content != null ? this.content.price : null; } }
        #endregion


        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            // The Resource-level keys come from the base call first, then the nested Content
            // object is added under "content".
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
            public string name { get; set; }

            public string description { get; set; }

            public System.Collections.Generic.List<Price> price { get; set; }

            /// <summary>
            /// Nullable, so an unset flag stays distinct from an explicit false.
            /// </summary>
            public System.Nullable<bool> zero_quantity_allowed_in_inventory { get; set; }

            [JsonIgnore()]
            public override string ID
            {
                get { return null; }
                set { }
            }
			#endregion


            public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
            {
                // Starts empty because Content's ID is always null and it has no base keys to
                // contribute.
                System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

                this.AddValueToDictionary("name", this.name, skipNulls, ref values);
                this.AddValueToDictionary("description", this.description, skipNulls, ref values);
                this.AddValueToDictionary("price", this.price, skipNulls, ref values);
                this.AddValueToDictionary("zero_quantity_allowed_in_inventory", this.zero_quantity_allowed_in_inventory, skipNulls, ref values);

                return values;
            }
        }
        #endregion
    }
}
