/*
 * Picks a random slice of a leaderboard: Generate clamps the page size to the rank span and draws
 * the slice's starting offset through RNGGet.
 */
using System;
using UnityEngine;

public class LeaderboardRandomScoreRangeGenerator {
	public LeaderboardRandomScoreRangeGenerator() {
	}

	public long RNGGet(long min, long max) {
		var r = UnityEngine.Random.Range(min, max);
		var c = (long)r;
		// Clamps the draw to min through max - 1.
		var r2 = Math.Max(Math.Min(c, max - 1), min);
		return r2;
	}

	public struct Range {
		public uint limit;
		public uint offset;
	}

	public Range Generate(uint count, uint limit, uint rankStart, uint rankEnd) {
		if (rankStart == 0) {
			rankStart = rankStart + 1;
			rankEnd = rankEnd + 1;
		}

		var limitf = Math.Min(limit, rankEnd - rankStart + 1);

		// For example, count 50, ranks 0–99 and limit 10 give extraRank 49 and an offset drawn
		// from 0 to 40, so the slice stays within 50 entries.
		var extraRank = -Math.Min(0L, (long)count - (long)rankEnd);
		if (extraRank != 0)
			extraRank--;

		var max = rankEnd - extraRank - 1 - limitf;
		var min = Math.Max(0L, (rankStart) - extraRank - 1);


		var offsetf = RNGGet(min, max);

		return new Range {
			limit = limitf,
			offset = (uint)offsetf,
		};
	}
}
