/*
 * An item line with a label and a quantity but no identifier; its ID always reads null and ignores
 * any assignment.
 */
using System;
using System.Collections.Generic;

using Belvinia.Request;

namespace Belvinia.Entities {
    [Serializable]
    public class AddedValue : Entity {
        public string item_label { get; set; }
        public uint quantity { get; set; }

        [JsonIgnore]
        public override string ID { get { return null; } set { } }


        public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            AddValueToDictionary("item_label", item_label, skipNulls, ref dict);
            // quantity is a non-nullable uint, so it is always written, even when skipNulls is
            // true, with 0 for an unset value.
            AddValueToDictionary("quantity", quantity, skipNulls, ref dict);

            return dict;
        }
    }
}
