/*
 * Holds an account profile's achievement progress as a relation element whose properties wrap a
 * map from string keys to unsigned counts. The Progress accessor reads through properties and
 * returns null when properties is absent; on write it creates properties first. CreateEmpty
 * returns an instance with both levels already allocated. ToDictionary appends the nested
 * properties after the base relation fields.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	/// <summary>
	/// Represents the status of Achievement progress for an account profile.
	/// </summary>
	[Serializable]
	public class AchievementProgress : RelationElement {

		[JsonIgnore]
		public override string TypeInFilter { get { return "Achievement.Progress"; } }

		public PropertyCollection properties { get; set; }

		[JsonIgnore]
		public ProgressCollection Progress {
			get { return properties != null ? properties.progress : null; }
			set {
				if (properties == null) {
					properties = new PropertyCollection();
				}
				properties.progress = value;
			}
		}

		public static AchievementProgress CreateEmpty() {
			return new AchievementProgress() {
				properties = new PropertyCollection() {
					progress = new AchievementProgress.ProgressCollection()
				}
			};
		}

		/// <summary>
		/// Serializable class which represents the properties of the current achievement progress.
		/// </summary>
		[Serializable]
		public class PropertyCollection : Entity {
			public ProgressCollection progress { get; set; }

			[JsonIgnore]
			public override string ID {
				get {
					return null;
				}
				set { }
			}

			public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
				var dict = new Dictionary<string, object>();

				AddValueToDictionary("progress", progress, skipNulls, ref dict);

				return dict;
			}
		}

		/// <summary>
		/// Maps each key to an unsigned count, and as a Dictionary it holds each key at most once.
		/// </summary>
		public class ProgressCollection : Dictionary<string, uint> {}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = base.ToDictionary(skipNulls);

			AddValueToDictionary("properties", properties, skipNulls, ref dict);

			return dict;
		}
	}
}
