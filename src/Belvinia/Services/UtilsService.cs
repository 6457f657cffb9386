using System;
using UnityEngine;
using Belvinia.Entities;
using Belvinia.Services;

namespace Belvinia.Services
{
	/// <summary>
	/// Utils service used for getting the platform version and server's current time
	/// </summary>
	public class UtilsService : BelviniaService, IUtilsService
	{
		protected override String BaseServiceUri { get { return "utils"; } }

		#region [Public members]
		private static IUtilsService _instance;
		
		public UtilsService()
		{	
		}
		
		public static IUtilsService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new UtilsService();
				}
				
				return _instance;
			}
		}
		
		public static void ResetInstance()
		{
			_instance = null;
		}
		
		/// <summary>
		/// Request the Belvinia platform for it's version
		/// The returned PlatformVersion object contains a string, representing the version of the platform, as well as a "since" property - DateTime object, representing the date from which the request version is linked (e.g. the date some new API calls were implemented)
		/// </summary>
		/// <param name="callback">Callback method to be called after the request has been proccessed (in case of success)</param>
		/// <param name="errorCallback">Callback method to be called in case of any error during the request</param>
		public void GetVersion(
			Action<PlatformVersion> callback,
			Action<Exception> errorCallback = null)
		{
			if ( ! ValidatorTools.ArgumentIsNotNull(
				callback, "callback", errorCallback ) )
			{
				return;
			}

			// Sends version with the last argument false, unlike the topics Get which passes true.
			Get (
				"version",
				( String text ) => callback( EntityFactory<PlatformVersion>.Create( text, false ) ),
				errorCallback,
				false
			);
		}
		
		/// <summary>
		/// Request the Belvinia platform for its current time date, in UTC format
		/// </summary>
		/// <param name="callback">Callback method to be called after the request has been proccessed (in case of success)</param>
		/// <param name="errorCallback">Callback method to be called in case of any error during the request</param>
		public void GetTime(
			Action<DateTime> callback,
			Action<Exception> errorCallback = null)
		{
			if ( ! ValidatorTools.ArgumentIsNotNull (
				callback, "callback", errorCallback ) )
			{
				return;
			}

			Get (
				"utils/time",
				( String text ) => {
					DateTime dateTime;
					
					// An unparseable response is silently dropped: neither callback nor
					// errorCallback is called.
					if ( DateTime.TryParse(text, out dateTime) )
					{
						callback( dateTime );
					}
				},
				errorCallback,
				false
			);
		}
		#endregion
	}
}
