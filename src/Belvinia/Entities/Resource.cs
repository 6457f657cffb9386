/*
 * Base for resources, holding the id, visibility, description, label, creation and ownership data,
 * resource type and free-form properties. Subclasses name their filter type and extend
 * ToDictionary, which writes these nine fields into a fresh dictionary. Version derives a number
 * from the properties map.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	[Serializable]
	public abstract class Resource : Entity {
		public string id { get; set; }
		public bool? is_public { get; set; }
		public string description { get; set; }
		public string label { get; set; }
		public DateTime? creation_time { get; set; }
		public string created_by { get; set; }
		public string application_id { get; set; }
		public string resource_type { get; set; }
		public PropertyCollection properties { get; set; }

		[JsonIgnore]
		public override string ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		[JsonIgnore]
		public double Version {
			get {
				return (properties != null && properties.ContainsKey("version")) ? Convert.ToDouble(properties["version"]) :0;
			}
		}

		/// <summary>
		/// Provides the name of the group of which this type corresponds with in the belvinia DB.
		/// </summary>
		[JsonIgnore]
		public abstract string TypeInFilter { get; }
		
		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();
			
			AddValueToDictionary("id", id, skipNulls, ref dict);
			AddValueToDictionary("is_public", is_public, skipNulls, ref dict);
			AddValueToDictionary("description", description, skipNulls, ref dict);
			AddValueToDictionary("label", label, skipNulls, ref dict);
			AddValueToDictionary("creation_time", creation_time, skipNulls, ref dict);
			AddValueToDictionary("created_by", created_by, skipNulls, ref dict);
			AddValueToDictionary("application_id", application_id, skipNulls, ref dict);
			AddValueToDictionary("resource_type", resource_type, skipNulls, ref dict);
			AddValueToDictionary("properties", properties, skipNulls, ref dict);
			
			return dict;
		}
	}
}
