/*
 * Checks that validating a null identifier as a UUID returns false without invoking the error
 * callback.
 */
using System;
using Belvinia;
using Xunit;

namespace Game.Tests.Sdk
{
	public class ValidatorToolsTests
	{
		[Fact]
		public void A_null_identifier_is_not_a_valid_UUID()
		{
			Exception error = null;
			Assert.False(ValidatorTools.StringIsValidUUID(null, "id", e => error = e));
			Assert.Null(error);
		}
	}
}
