/*
 * Holds API version and commit strings with no identity, and adds no ToDictionary override.
 */
using System;

namespace Belvinia.Entities {
	[Serializable]
	public class PlatformVersion : Entity {
		public string API_VERSION { get; set; }
		public string GIT_COMMIT { get; set; }

		[JsonIgnore]
		public override string ID {
			get {
				return null;
			}
			set { }
		}
	}
}
