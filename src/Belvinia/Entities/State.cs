/*
 * Describes one recorded state of a state machine for a profile: an id, an optional order number
 * and creation time, parameters and properties collections, and a name. ID reads and writes the id
 * field. ToDictionary writes all eight stored fields in declaration order.
 */
using System;

namespace Belvinia.Entities
{
    [System.Serializable]
    public class State : Entity
    {
        #region Constructor
        public State()
        {

        }
		#endregion

		#region Properties
        public string id { get; set; }

        /// <summary>
        /// Nullable uint, so a missing order stays distinct from 0 and cannot be negative.
        /// </summary>
        public System.Nullable<uint>  ord { get; set; }

        /// <summary>
        /// When mapped through JSONConverter, this is parsed with DateTime.Parse and written back
        /// in the "s" pattern without an offset.
        /// </summary>
        public System.Nullable<System.DateTime> created { get; set; }

        public PropertyCollection parameters { get; set; }

        public PropertyCollection properties { get; set; }

        public string profile_id { get; set; }

        public string name { get; set; }

        public string state_machine_id { get; set; }
        
        [JsonIgnore()]
        public override string ID
        {
            // This is a view onto id, so setting either one changes both.
            get { return this.id; }
            set { this.id = value; }
        }
		#endregion


        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

            this.AddValueToDictionary("id", this.id, skipNulls, ref values);

            this.AddValueToDictionary("ord", this.ord, skipNulls, ref values);

            this.AddValueToDictionary("created", this.created, skipNulls, ref values);

            this.AddValueToDictionary("parameters", this.parameters, skipNulls, ref values);

            this.AddValueToDictionary("properties", this.properties, skipNulls, ref values);

            this.AddValueToDictionary("profile_id", this.profile_id, skipNulls, ref values);

            this.AddValueToDictionary("name", this.name, skipNulls, ref values);

            this.AddValueToDictionary("state_machine_id", this.state_machine_id, skipNulls, ref values);

            return values;
        }
    }
}
