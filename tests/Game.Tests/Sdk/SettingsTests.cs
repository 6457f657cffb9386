/*
 * Checks that Settings.APIVersion accepts only a 2.x.y version, and that a rejected value throws
 * ArgumentException and leaves the previous value in place.
 */
using System;
using Belvinia;
using Xunit;

namespace Game.Tests.Sdk
{
	public class SettingsTests
	{
		[Theory]
		[InlineData("2.10.3", true)]
		[InlineData("", false)]
		[InlineData("1.2.3", false)]
		public void APIVersion_takes_only_a_2_x_y_version(string version, bool accepted)
		{
			// Settings is static, so the value from before the test is put back in finally. A null
			// value is left as it is.
			string before = Settings.APIVersion;
			try
			{
				Settings.APIVersion = "2.2.2";
				if (accepted)
				{
					Settings.APIVersion = version;
					Assert.Equal(version, Settings.APIVersion);
				}
				else
				{
					Assert.Throws<ArgumentException>(() => Settings.APIVersion = version);
					Assert.Equal("2.2.2", Settings.APIVersion);
				}
			}
			finally
			{
				if (before != null)
				{
					Settings.APIVersion = before;
				}
			}
		}
	}
}
