/*
 * Checks two delay helpers against the engine's simulated clock. Utils.WaitForSecondsUtils counts
 * scaled game time, and Timer counts real time while writing the time left into a text label. The
 * constructor and Dispose both call StandInEngine.Reset, so one test's clock, Time.timeScale and
 * created objects do not carry into the next. RandomIndexTests seeds the engine's random generator
 * and checks the weighted pick of Utils.RandomIndexBasingOnFloatArray.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.OwnTypes
{
	/// <summary>
	/// Utils.WaitForSecondsUtils (game time) and Timer (real time), on behaviours of the stand-in.
	/// </summary>
	public class TimingTests : IDisposable
	{
		/// <summary>
		/// An empty component whose only use is to be the host passed to WaitForSecondsUtils.
		/// </summary>
		private class Waiter : MonoBehaviour
		{
		}

		public TimingTests()
		{
			StandInEngine.Reset();
		}

		public void Dispose()
		{
			StandInEngine.Reset();
		}

		[Fact]
		public void WaitForSecondsUtilsCallsBackOnceTheDelayHasPassedInScaledTime()
		{
			int calls = 0;
			Waiter host = new GameObject("Waiter").AddComponent<Waiter>();
			Utils.WaitForSecondsUtils(host, 1f, () => calls++);

			// With timeScale at zero, three real seconds add no game time, so none of the
			// one-second delay has passed yet.
			Time.timeScale = 0f;
			StandInEngine.RunSeconds(3f);
			Assert.Equal(0, calls);

			// At half speed, 1.9 real seconds are 0.95 game seconds, still short of 1. The next
			// 0.2 brings the total to 1.05 and fires the callback, and two more seconds show that
			// it fires only once.
			Time.timeScale = 0.5f;
			StandInEngine.RunSeconds(1.9f);
			Assert.Equal(0, calls);
			StandInEngine.RunSeconds(0.2f);
			Assert.Equal(1, calls);

			StandInEngine.RunSeconds(2f);
			Assert.Equal(1, calls);
		}

		[Fact]
		public void TimerCountsDownIntoItsLabelInRealTimeAndCallsBackOnceAtZero()
		{
			tk2dTextMesh label = new GameObject("Label").AddComponent<tk2dTextMesh>();
			tk2dTextMesh dayLabel = new GameObject("DayLabel").AddComponent<tk2dTextMesh>();
			GameObject dayTimer = new GameObject("Timer");
			(dayTimer.AddComponent("Timer") as Timer).SetTimer(dayLabel, "In: ", new TimeSpan(1, 2, 3, 4), null);
			// A span of one day or more is written with a "d" prefix ahead of hh:mm:ss.
			Assert.Equal("In: 1d 02:03:04", dayLabel.text);

			int calls = 0;
			GameObject timer = new GameObject("Timer");
			(timer.AddComponent("Timer") as Timer).SetTimer(label, "Next in: ", TimeSpan.FromSeconds(90), () => calls++);
			// Game time is frozen here, so only real time can move the timer. After 30.5 s of 90,
			// the 59.5 s left is shown as 00:00:59, so the seconds are cut off, not rounded.
			Time.timeScale = 0f;
			StandInEngine.RunSeconds(30.5f);
			Assert.Equal("Next in: 00:00:59", label.text);
			Assert.Equal(0, calls);

			StandInEngine.RunSeconds(60f);

			Assert.Equal(1, calls);
			// Unity's overloaded == makes a destroyed object compare equal to null, so this checks
			// that the timer's GameObject was destroyed after its callback.
			Assert.True(timer == null);
		}
	}

	public class RandomIndexTests
	{
		[Fact]
		public void RandomIndexBasingOnFloatArrayPicksByWeightAndNeverAZeroWeight()
		{
			// The fixed seed makes the 4000 draws the same on every run.
			UnityEngine.Random.seed = 7;
			int[] counts = new int[4];
			for (int i = 0; i < 4000; i++)
			{
				counts[Utils.RandomIndexBasingOnFloatArray(new float[] { 0.5f, 0f, 0.25f, 0.25f })]++;
			}
			// Weights 0.5, 0.25 and 0.25 over 4000 draws expect about 2000, 1000 and 1000. The
			// ±10% ranges allow for sampling spread, and the zero-weight index 1 must never come
			// up.
			Assert.InRange(counts[0], 1800, 2200);
			Assert.Equal(0, counts[1]);
			Assert.InRange(counts[2], 900, 1100);
			Assert.InRange(counts[3], 900, 1100);

			// With a single non-zero weight, every draw has to land on that index.
			for (int i = 0; i < 200; i++)
			{
				Assert.Equal(1, Utils.RandomIndexBasingOnFloatArray(new float[] { 0f, 3f, 0f }));
			}
		}
	}
}
