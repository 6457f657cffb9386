using System;
using System.Collections.Generic;

namespace Belvinia
{
	

	/// <summary>
	/// Helpers used to help in generating push notifications.
	/// </summary>
	public class PushHelpers
	{
		const string provider_name_field = "provider_name";
		
		/// <summary>
		/// Returns the name of the push provider, given an enumeration of it.
		/// </summary>
		public static string pushProviderToString( PushProvider provider )
		{ 
			// WORKAROUND: Unity2D iOS
			#if !ES2 && UNITY_IOS 
				return provider.ToString().ToLower();
			#else
				return Enum.GetName(typeof(PushProvider), provider).ToLower(); 
			#endif

		}

        /// <summary>
        /// Converts a short name such as 'apns' to a human-readable format like 'Apple Push Notification Service'.
        /// </summary>
        public static string providerShortNameToHumanFriendlyName(string s)
        {
            switch (s)
            {
            case "gcm":
                return "Google Cloud Messaging";
            case "adm":
                return "Amazon Device Messaging";
            case "c2dm":
                return "Android Cloud to Device Messaging";
            case "apns":
                return "Apple Push Notification Service";
            default:
				throw new InvalidArgumentException("Unsupported provider", null);
			}
		}
		
		/// <summary>
		/// Creates Apple Push Notification Service settings.
		/// </summary>
		/// <returns>The APNS specific settings</returns>
		/// <param name="devtoken">The encoded device token</param>
		public static PushSettings CreateAPNSSettings(string devtoken)
		{ 			
			return new PushSettings{ {provider_name_field, pushProviderToString(PushProvider.APNS) }, { "devtoken", devtoken }};  			
		}
		
		/// <summary>
		/// Creates Android Cloud to Device Messaging settings.
		/// </summary>
		/// <returns>The C2DM specific settings.</returns>
		/// <param name="account">The account string provided by Google C2DM.</param>
		/// <param name="regid">The regstration ID provided by Google C2DM.</param>
		public static PushSettings CreateC2DMSettings(string account, string regid)
		{			
			return new PushSettings{ {provider_name_field, pushProviderToString(PushProvider.C2DM)}, { "account", account }, {"regid", regid }};
		}

		/// <summary>
		/// Creates ADM settings 
		/// </summary>
		/// <returns>The ADM specific settings.</returns>
		/// <param name="regid">The Registration ID provided by Amazon ADM.</param>
		public static PushSettings CreateADMSettings(string regid)
		{
			return new PushSettings{ {provider_name_field, pushProviderToString(PushProvider.ADM)}, {"regid", regid }};
		}
		
		/// <summary>
		/// Create Google Cloud Messaging settings.
		/// </summary>
		/// <returns>The GCM specific settings.</returns>
		/// <param name="account">The account string.</param>
		/// <param name="regid">The registration ID.</param>		
		public static PushSettings CreateGCMSettings(string account, string regid)
		{
			return new PushSettings{ {provider_name_field, pushProviderToString(PushProvider.GCM)}, {"regid", regid }};
		}
	}

	/// <summary>
	/// A set of key-value pairs, to hold the push settings
	/// </summary>
	/// <remarks>
	/// The push provider name should always be set to the enumerated value of the specific push provider you're using.
	/// This can be provided for you by calling the "PushHelpers.pushProviderToString()" method.
	/// </remarks>
	public class PushSettings : Dictionary<String, String> 
	{
	}
}
