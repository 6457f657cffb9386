// Stand-in for WriteFloatStringAbomination, a method the game's copy of LitJson's JsonWriter had and
// the LitJson package lacks (VaultManager writes the "f_Price" value with it).
using System.Globalization;

namespace LitJson
{
	public static class JsonWriterExtensions
	{
		/// <summary>
		/// Writes the float as a JSON number by way of its own shortest text, so 0.99f goes out as
		/// 0.99 and not as the widened double 0.9900000095367432.
		/// </summary>
		public static void WriteFloatStringAbomination(this JsonWriter writer, float number)
		{
			writer.Write(double.Parse(number.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
		}
	}
}
