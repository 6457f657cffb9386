using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Small shared helpers: delayed and repeated actions run as coroutines on the calling behaviour,
/// colour parsing, a weighted random pick and the font checks of the team-name input.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Runs then after seconds of scaled game time, on a coroutine of host. The wait stops with
	/// host, so a destroyed or deactivated host never calls back.
	/// </summary>
	public static void WaitForSecondsUtils(MonoBehaviour host, float seconds, Action then)
	{
		host.StartCoroutine(WaitAndRun(seconds, then));
	}

	private static IEnumerator WaitAndRun(float seconds, Action then)
	{
		yield return new WaitForSeconds(seconds);
		if (then != null)
		{
			then();
		}
	}

	/// <summary>
	/// Runs first, waits interval, runs second, waits interval, times over; then runs finished.
	/// </summary>
	public static void RepeateQueuedActions(MonoBehaviour host, Action first, Action second, float interval, int times, Action finished)
	{
		host.StartCoroutine(RepeatQueued(first, second, interval, times, finished));
	}

	private static IEnumerator RepeatQueued(Action first, Action second, float interval, int times, Action finished)
	{
		for (int i = 0; i < times; i++)
		{
			if (first != null)
			{
				first();
			}
			yield return new WaitForSeconds(interval);
			if (second != null)
			{
				second();
			}
			yield return new WaitForSeconds(interval);
		}
		if (finished != null)
		{
			finished();
		}
	}

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA" (no '#') to a colour; alpha is 1 when not given.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		float r = Convert.ToByte(hex.Substring(0, 2), 16) / 255f;
		float g = Convert.ToByte(hex.Substring(2, 2), 16) / 255f;
		float b = Convert.ToByte(hex.Substring(4, 2), 16) / 255f;
		float a = hex.Length >= 8 ? Convert.ToByte(hex.Substring(6, 2), 16) / 255f : 1f;
		return new Color(r, g, b, a);
	}

	/// <summary>
	/// Picks an index with a chance proportional to its weight, e.g. {0.5, 0.25, 0.25} gives 0 half
	/// the time. The weights need not sum to 1.
	/// </summary>
	public static int RandomIndexBasingOnFloatArray(float[] weights)
	{
		float total = 0f;
		for (int i = 0; i < weights.Length; i++)
		{
			total += weights[i];
		}

		float pick = UnityEngine.Random.Range(0f, total);
		float current = 0f;
		int last = 0;
		for (int i = 0; i < weights.Length; i++)
		{
			if (weights[i] <= 0f)
			{
				continue;
			}
			last = i;
			current += weights[i];
			if (pick < current)
			{
				return i;
			}
		}
		// pick == total: the last index with a weight.
		return last;
	}

	/// <summary>
	/// Whether the font has a glyph for c.
	/// </summary>
	public static bool DoesFontIncludeCharacter(tk2dFontData font, char c)
	{
		if (font.useDictionary)
		{
			return font.charDict != null && font.charDict.ContainsKey((int)c);
		}
		return font.chars != null && c < font.chars.Length;
	}

	/// <summary>
	/// An accented letter to its plain letter (e.g. 'é' to 'e', 'ł' to 'l'); char.MinValue when
	/// there is no plain form.
	/// </summary>
	public static char ConvertCharacterToSimplified(char c)
	{
		switch (c)
		{
		case 'ł': return 'l';
		case 'Ł': return 'L';
		case 'ø': return 'o';
		case 'Ø': return 'O';
		case 'đ': return 'd';
		case 'Đ': return 'D';
		}

		string decomposed = c.ToString().Normalize(NormalizationForm.FormD);
		char plain = decomposed[0];
		if (plain != c && plain < 128 && char.IsLetterOrDigit(plain))
		{
			return plain;
		}
		return char.MinValue;
	}
}
