/*
 * Static argument checks that return true on success. On failure they return false and, unless
 * logError is false, report an exception to errorCallback through CallbackTools.NotifyError.
 * Callers test the result and return early, so only the first failing check is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvinia
{
	public static class ValidatorTools
	{
		#region [Validators]
		public static bool StringArgumentIsNotNullOrEmpty(
			string fieldValue,
			string fieldName,
			Action< Exception > errorCallback,
			bool logError = true)
		{
			if ( string.IsNullOrEmpty( fieldValue ) )
			{
				var errorMessage = String.Format(
					"Argument `{0}` cannot be null or empty.",
					fieldName
				);
				
				// With logError false the method only returns false, and errorCallback is never
				// called.
				if ( logError )
				{
					CallbackTools.NotifyError(
						new InvalidSDKUsageException( errorMessage ),
						errorCallback
					);
				}
				
				return false;
			}
			
			return true;
		}
		
		public static bool ArgumentIsNotNull(
			object fieldValue,
			string fieldName,
			Action< Exception > errorCallback,
			bool logError = true)
		{
			if ( fieldValue == null )
			{
				var errorMessage = String.Format(
					"Argument `{0}` cannot be null.",
					fieldName
				);
				
				if ( logError )
				{
					CallbackTools.NotifyError(
						new InvalidSDKUsageException( errorMessage ),
						errorCallback
					);
				}
				
				return false;
			}
			
			return true;
		}
		
		public static bool EnumerableArgumentIsNotNullOrEmpty(
			IEnumerable fieldValue,
			string fieldName,
			Action<Exception> errorCallback,
			bool logError = true)
		{
			// Emptiness is tested by asking a fresh enumerator for its first element, so a lazy
			// sequence produces its first item once here.
			bool isEmpty = ( ( fieldValue == null ) || ! fieldValue.GetEnumerator().MoveNext() );

			if ( isEmpty )
			{
				if ( logError )
				{
					var errorMessage = String.Format(
						"Argument `{0}` cannot be null or empty.",
						fieldName
					);
					
					CallbackTools.NotifyError(
						new InvalidSDKUsageException( errorMessage ),
						errorCallback
					);
				}
			}
			
			if ( fieldValue != null )
			{
				// Reset is called on a new enumerator, not the one used above; an enumerator that
				// cannot be reset, such as an iterator's, throws NotSupportedException and is left as it is.
				try
				{
					fieldValue.GetEnumerator().Reset();
				}
				catch ( NotSupportedException )
				{
				}
			}
			
			return ! isEmpty;
		}
		
		public static bool StringIsValidUUID(
			string fieldValue,
			string fieldName,
			Action<Exception> errorCallback,
			bool logError = true)
		{
			// Example: thirty-two hex digits in either case, such as
			// 0123456789abcdefABCDEF0123456789, pass; a hyphenated 36-character UUID fails on
			// length.
			bool isValidId = true;
			
			// A null fieldValue returns false as a wrong length does.
			if ( fieldValue == null || fieldValue.Length != 32 )
			{
				// This early return skips error reporting, even when logError is true.
				return false;
			}
			
			for ( int i = 0; i < 32; i++ )
			{
				if ( ( fieldValue[i] >= 'a' ) && ( fieldValue[i] <= 'f' ) )
				{
					continue;
				}

				if ( ( fieldValue[i] >= 'A' ) && ( fieldValue[i] <= 'F' ) )
				{
					continue;
				}

				if ( ( fieldValue[i] >= '0' ) && ( fieldValue[i] <= '9' ) )
				{
					continue;
				}
				
				// The loop keeps going after a bad character; the result is the same either way.
				isValidId = false;
			}
			
			if ( ! isValidId )
			{
				if ( logError )
				{
					var errorMessage = String.Format(
						"Argument `{0}` is not valid UUID.",
						fieldName
					);
					
					// This check reports InvalidArgumentException, while the other checks report
					// InvalidSDKUsageException.
					CallbackTools.NotifyError(
						new InvalidArgumentException(errorMessage),
						errorCallback
					);
				}
			}
			
			return isValidId;
		}
		#endregion
	}	
}
