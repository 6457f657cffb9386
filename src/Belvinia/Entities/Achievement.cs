/*
 * Models an achievement resource whose details sit in a nested Content object. The Requirement,
 * IsHidden and Points accessors read that object and fall back to a default when a field is null.
 * ToDictionary adds the nested content under "content" after the base resource fields.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	[Serializable]
	public class Achievement : Resource {
        public Content content { get; set; }

		[JsonIgnore]
		public override string TypeInFilter { get { return "Achievement"; } }

		[JsonIgnore]
		public uint Requirement {
			// content must be set before this is read. A null requirement counts as 1, so null
			// gives 1 and 5 gives 5; IsHidden and Points likewise default to false and 0.
			get { return content.requirement ?? 1; }
		}

		[JsonIgnore]
		public bool IsHidden {
			get { return content.is_hidden ?? false; }
		}

		[JsonIgnore]
		public uint Points {
			get { return content.points ?? 0; }
		}
		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = base.ToDictionary(skipNulls);

			AddValueToDictionary("content", content , skipNulls, ref dict);

			return dict;
		}

		[Serializable]
		public class Content : Entity {
			public string name { get; set; }
			public string description { get; set; }
			public uint? requirement { get; set; }
			public bool? is_hidden { get; set; }
			public uint? points { get; set; }

			/// <summary>
			/// Content has no identity of its own: ID always reads null and any assignment is
			/// dropped.
			/// </summary>
			[JsonIgnore]
			public override string ID {
				get { return null; }
				set {}
			}

			/// <summary>
			/// Starts from an empty dictionary instead of the base one, so it holds only these five
			/// content fields.
			/// </summary>
			public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
				var dict = new Dictionary<string, object>();

				AddValueToDictionary("name", name, skipNulls, ref dict);
				AddValueToDictionary("description", description, skipNulls, ref dict);
				AddValueToDictionary("requirement", requirement, skipNulls, ref dict);
				AddValueToDictionary("is_hidden", is_hidden, skipNulls, ref dict);
				AddValueToDictionary("points", points, skipNulls, ref dict);

				return dict;
			}
		}
	}
}
