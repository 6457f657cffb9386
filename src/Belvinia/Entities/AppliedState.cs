/*
 * Describes a state applied to a profile: the state machine's id, type and properties, the profile
 * id, and a parameter collection. ToDictionary emits exactly these five values under the same
 * snake_case keys. The inherited ID always reads null and is marked JsonIgnore.
 */
using System;

namespace Belvinia.Entities
{
    [System.Serializable]
    public class AppliedState : Entity
    {
        #region Constructor
        public AppliedState()
        {

        }
		#endregion

		#region Properties
        public string state_machine_id { get; set; }

        public string state_machine_type { get; set; }

        public string state_machine_properties { get; set; }

        public string profile_id { get; set; }

        public PropertyCollection parameters { get; set; }

        /// <summary>
        /// The setter discards its value, so code that relies on Entity.ID gets null for this type.
        /// </summary>
        [JsonIgnore()]
        public override string ID
        {
            get { return null; }
            set { }
        }
		#endregion


        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            // Starts from an empty dictionary rather than base.ToDictionary, so only the five keys
            // below appear. skipNulls is forwarded unchanged to each AddValueToDictionary call.
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

            this.AddValueToDictionary("state_machine_id", this.state_machine_id, skipNulls, ref values);

            this.AddValueToDictionary("state_machine_type", this.state_machine_type, skipNulls, ref values);

            this.AddValueToDictionary("state_machine_properties", this.state_machine_properties, skipNulls, ref values);

            this.AddValueToDictionary("profile_id", this.profile_id, skipNulls, ref values);

            this.AddValueToDictionary("parameters", this.parameters, skipNulls, ref values);

            return values;
        }
    }
}
