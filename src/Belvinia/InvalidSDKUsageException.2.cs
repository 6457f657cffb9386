using System;

namespace Belvinia
{
	/// <summary>
	/// This exception should be thrown in case of any client-side operation that does not match Belvinia specifications 
	/// </summary>
	public class InvalidSDKUsageException : Exception
	{
		const string defaultDescription = "Some of provided arguments had a null value, or do not meet Belvinia platform requirements";
		
		/// <summary>
		/// Defaults to a generic message when thrown without a description.
		/// </summary>
		public InvalidSDKUsageException(String description = InvalidSDKUsageException.defaultDescription)
			: base( description )
		{
		}
	}
}
