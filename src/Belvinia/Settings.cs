/*
 * Holds process-wide configuration in static members: base URIs and application ids per server
 * type, selected by CurrentServerInstanceType, logging flags, and validated API and game version
 * strings.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Belvinia
{
	public static class Settings
	{
		/// <summary>
		/// Until it is assigned it holds the enum's default value; BaseUri and ApplicationID use it
		/// to index the dictionaries below.
		/// </summary>
		public static ServerInstanceTypes CurrentServerInstanceType;
		public static IDictionary<ServerInstanceTypes, Uri> BaseUris = new Dictionary<ServerInstanceTypes, Uri>();
		public static IDictionary< ServerInstanceTypes, string > ApplicationIDs = new Dictionary<ServerInstanceTypes, string> ();
		public static Uri BaseUri
		{
            get
            {
                // The dictionary indexer throws KeyNotFoundException when there is no entry for
                // the current server type.
                return BaseUris[ CurrentServerInstanceType ];
            }
		}
		public static string ApplicationID
		{
            get
            {
                return ApplicationIDs[ CurrentServerInstanceType ];
            }
		}

		public static bool IsLogEnabled = false;
		public static bool IsLogPersisted = false;
		
		private static string _apiVersion;
		public static string APIVersion
		{
            get
            {
                return _apiVersion;
            }
		    set
			{
                if ( string.IsNullOrEmpty(value) )
				{
                    throw new ArgumentException( "API Version must be set" );
                }
				
                // A value that contains a match passes, for example "2.4.1"; a value without a
                // match throws and leaves the previous version in place.
                if ( ! Regex.IsMatch(value, "2.[0-9]+.[0-9]+") )
				{
                    throw new ArgumentException( "API Version has invalid format" );
                }
					
                _apiVersion = value;
            }
		}

		private static string _gameVersion;
		public static string GameVersion
		{
            get
            {
                return _gameVersion;
            }
		    set
			{
			    // Unlike APIVersion, a null or empty value clears the game version instead of
			    // throwing.
			    if ( string.IsNullOrEmpty(value) )
				{
                    _gameVersion = null;
                    return;
                }
				
                if ( ! Regex.IsMatch(value, "[0-9]+.[0-9]+") )
				{
                    throw new ArgumentException( "Game Version has invalid format" );
                }
					
                _gameVersion = value;
            }
		}
		
	}
}
