/*
 * A discount entry for an item and a price label, with no identifier, carrying an absolute value,
 * a percentage, or both; ID reads null and ignores writes.
 */
using System;
using System.Collections.Generic;

using Belvinia.Request;

namespace Belvinia.Entities {
    [Serializable]
    public class Discount : Entity {
        public string item_label { get; set; }
        public string item_price_label { get; set; }
        public uint? value { get; set; }
        public float? value_percent { get; set; }

        [JsonIgnore]
        public override string ID {  get { return null; }  set { } }

        public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            AddValueToDictionary("item_label", item_label, skipNulls, ref dict);
            AddValueToDictionary("item_price_label", item_price_label, skipNulls, ref dict);
            // value and value_percent are nullable, so with skipNulls only the ones that are set
            // are written. For example, a discount with only a percent writes no value key.
            AddValueToDictionary("value", value, skipNulls, ref dict);
            AddValueToDictionary("value_percent", value_percent, skipNulls, ref dict);

            return dict;
        }
    }
}
