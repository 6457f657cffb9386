/*
 * Message record with sender, body, status, destination, schedule, expiry, creation time, delivery
 * mode and properties. Two static helpers turn MessageStatus and DeliveryMode values into strings.
 * ToDictionary writes all eleven fields into a fresh dictionary.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	[Serializable]
	public class Message : Entity {
		public string id { get; set; }
		public string application_id { get; set; }
		public string sender { get; set; }
		public string body { get; set; }
		public string status { get; set; }
		public string destination { get; set; }
		public string schedule_id { get; set; }
		public DateTime? expires { get; set; }
		/// <summary>
		/// Not nullable, unlike expires, so it always holds a value, DateTime's default when never
		/// set.
		/// </summary>
		public DateTime created { get; set; }
		public string delivery_mode { get; set; }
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

		public static string StatusToString(MessageStatus status) {
			// Lowercases the enum member's name, so a member named AbcDef gives "abcdef". A value
			// that is not a defined member makes GetName return null, and ToLower then throws.
			return Enum.GetName(typeof(MessageStatus), status).ToLower();
		}

		public static string DeliveryModeToString(DeliveryMode mode) {
			switch (mode) {
				case DeliveryMode.Both:
					return "message&push";
				case DeliveryMode.Message:
					return "message";
				case DeliveryMode.PushNotification:
					return "push";
				default:
					// Any value outside the three handled members, such as an integer cast to
					// DeliveryMode, throws instead of returning a string.
					throw new InvalidArgumentException("Unknown delivery mode");
			}
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			Dictionary<string, object> result = new Dictionary<string, object>();

			AddValueToDictionary("id", id, skipNulls, ref result);
			AddValueToDictionary("application_id", application_id, skipNulls, ref result);
			AddValueToDictionary("sender", sender, skipNulls, ref result);
			AddValueToDictionary("body", body, skipNulls, ref result);
			AddValueToDictionary("status", status, skipNulls, ref result);
			AddValueToDictionary("destination", destination, skipNulls, ref result);
			AddValueToDictionary("schedule_id", schedule_id, skipNulls, ref result);
			AddValueToDictionary("expires", expires, skipNulls, ref result);
			AddValueToDictionary("created", created, skipNulls, ref result);
			AddValueToDictionary("delivery_mode", delivery_mode, skipNulls, ref result);
			AddValueToDictionary("properties", properties, skipNulls, ref result);
			
			return result;
		}
	}
}
