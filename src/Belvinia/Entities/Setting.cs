/*
 * Describes a setting Resource whose nested Content holds a type string and an untyped data value.
 * ToDictionary adds "content" after the Resource base keys, and Content writes "type" and "data".
 * TypeInFilter reports "Setting".
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class Setting : Resource
    {
        #region Constructor

        public Setting()
        {

        }
        #endregion

        #region Properties
        public Content content { get; set; }

        [JsonIgnore()]
        public override string TypeInFilter { get { return "Setting"; } }
        #endregion


        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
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
            public string type { get; set; }

            /// <summary>
            /// Declared as object, so whatever shape the JSON value has is kept as is, and the
            /// caller must cast based on type.
            /// </summary>
            public object data { get; set; }

            [JsonIgnore()]
            public override string ID
            {
                get { return null; }
                set { }
            }
			#endregion

            /// <summary>
            /// Only "type" and "data" are written, and the ID, which always reads null, is left
            /// out.
            /// </summary>
            public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
            {
                System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

                this.AddValueToDictionary("type", this.type, skipNulls, ref values);
                this.AddValueToDictionary("data", this.data, skipNulls, ref values);

                return values;
            }
        }
        #endregion
    }
}
