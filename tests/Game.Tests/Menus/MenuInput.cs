/*
 * Clicks a named item through the host's command line and fails when the host reports that the
 * item is missing or takes no touch.
 */
using System.IO;
using Host;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>A player's touch that must reach its item.</summary>
	static class MenuInput
	{
		public static void Click(GameHost host, string item)
		{
			TextWriter before = host.Out;
			StringWriter output = new StringWriter();
			host.Out = output;
			host.RunCommand("click " + item);
			host.Out = before;
			Assert.DoesNotContain("no tk2d item", output.ToString());
			Assert.DoesNotContain("takes no touch", output.ToString());
		}
	}
}
