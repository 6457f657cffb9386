/*
 * Checks how VaultManager builds analytics events and keeps them in numbered save slots named
 * VaultCacheEvent plus a number, with VaultCacheEventCounter as the newest slot, while the sink
 * cannot be reached. The first test reads back screen-view events, then boots again on the same
 * save to show they are kept. The second test fills the cache to its limit, then points the
 * manager at a local HTTP listener whose callback, Answer, replies OK to each request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>Analytics events built and, with the sink unreachable, kept and counted.</summary>
	public class AnalyticsTests
	{
		/// <summary>
		/// A missing slot reads as {}, so the parse succeeds and the later GetProperty call is what
		/// fails the test.
		/// </summary>
		static JsonElement Cached(int slot)
		{
			return JsonDocument.Parse(SaveLoadManager.Instance.GetString("VaultCacheEvent" + slot, "{}")).RootElement;
		}

		[Fact]
		public void ScreenViewsAreCachedWhileTheSinkIsUnreachableAndKeptOverARestart()
		{
			string save = TestGame.NewSaveFolder();
			int counter;
			using (GameHost host = TestGame.BootOnMap(save))
			{
				int before = VaultManager.Instance.VaultCacheEventCounter;
				Assert.True(host.RunCommand("click OptionsButton"));
				host.RunSeconds(1f);
				Assert.True(host.RunCommand("click OptionsPopup/CloseButton"));
				// Opening and closing the options popup adds two events: the Options screen, then
				// the return to Map.
				Assert.True(host.RunUntil(() => VaultManager.Instance.VaultCacheEventCounter == before + 2, 5f));
				counter = VaultManager.Instance.VaultCacheEventCounter;
				JsonElement options = Cached(counter - 1);
				JsonElement map = Cached(counter);
				Assert.Equal("ScreenView", options.GetProperty("s__Name").GetString());
				Assert.Equal("Options", options.GetProperty("s_ScreenName").GetString());
				Assert.Equal("Map", map.GetProperty("s_ScreenName").GetString());
				Assert.Equal("Options", map.GetProperty("s_LastScreen").GetString());
				// Consecutive events carry consecutive sequence numbers, and a newly cached event
				// is not marked as coming from the cache.
				Assert.Equal(options.GetProperty("i32__SeqNum").GetInt32() + 1, map.GetProperty("i32__SeqNum").GetInt32());
				Assert.False(map.GetProperty("b__FromCache").GetBoolean());
				Assert.Equal(ParametersManager.Instance.UniqueUserID, map.GetProperty("s__UID").GetString());
				Assert.Equal(ParametersManager.Instance.HardCurrency, map.GetProperty("i16_HCBalance").GetInt32());
				// "<no response>" shows that no send got an answer.
				Assert.Equal("<no response>", VaultManager.Instance.LastResponse);
			}
			// The second boot uses the same save: the earlier Map event is still in its slot, and
			// new events are added after it.
			using (GameHost host = GameHost.Boot(save, output: TextWriter.Null))
			{
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && VaultManager.Instance.VaultCacheEventCounter > counter, 30f));
				Assert.Equal("Map", Cached(counter).GetProperty("s_ScreenName").GetString());
				// Searches only the slots added since the restart for ApplicationStart, which must
				// not report a first launch.
				JsonElement start = Enumerable.Range(counter + 1, VaultManager.Instance.VaultCacheEventCounter - counter).Select(Cached)
					.First(e => e.GetProperty("s__Name").GetString() == "ApplicationStart");
				Assert.Equal(0, start.GetProperty("b_FirstLaunch").GetInt32());
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TheCacheHoldsAHundredEventsAndASinkThatAnswersOkGetsThemBackNewestFirst()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				host.RunSeconds(2f);
				// Full: a failed send is dropped.
				VaultManager.Instance.VaultCacheEventCounter = 100;
				SaveLoadManager.Instance.SetString("VaultCacheEvent100", "{\"s__Name\":\"Old\",\"b__FromCache\":false}");
				VaultManager.Instance.ClaimReward("D1");
				host.RunSeconds(1f);
				Assert.Equal(100, VaultManager.Instance.VaultCacheEventCounter);
				Assert.Equal("", SaveLoadManager.Instance.GetString("VaultCacheEvent101", ""));

				// A sink on this machine that answers OK: the next event goes through and each success sends one
				// cached event again, the newest first, marked as from the cache.
				VaultManager.Instance.VaultCacheEventCounter = 2;
				SaveLoadManager.Instance.SetString("VaultCacheEvent1", "{\"s__Name\":\"First\",\"b__FromCache\":false}");
				SaveLoadManager.Instance.SetString("VaultCacheEvent2", "{\"s__Name\":\"Second\",\"b__FromCache\":false}");
				// Port 0 makes the system pick a free port. The listener is stopped at once so
				// that HttpListener can bind that port.
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
				free.Stop();
				List<string> received = new List<string>();
				using (HttpListener sink = new HttpListener())
				{
					sink.Prefixes.Add(url);
					sink.Start();
					// Answer starts a new wait after each request, so this one BeginGetContext
					// serves all three posts.
					sink.BeginGetContext(Answer, (sink, received));
					// The sink address is held in VaultManager's private uri field, so it is
					// replaced through reflection.
					typeof(VaultManager).GetField("uri", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(VaultManager.Instance, url);
					VaultManager.Instance.ClaimReward("D2");
					// Done when the D2 event and both cached events have arrived and the counter
					// has drained to 0. On timeout, the message lists what arrived.
					Assert.True(host.RunUntil(() => VaultManager.Instance.VaultCacheEventCounter == 0 && received.Count == 3, 10f), string.Join("\n", received));
				}
				Assert.Contains("\"s_RewardName\":\"D2\"", received[0]);
				Assert.Equal("{\"s__Name\":\"Second\",\"b__FromCache\":true}", received[1]);
				Assert.Equal("{\"s__Name\":\"First\",\"b__FromCache\":true}", received[2]);
				Assert.Equal("OK", VaultManager.Instance.LastResponse);
			}
			Directory.Delete(save, true);
		}

		/// <summary>
		/// Runs on a thread-pool thread. It records the request body under a lock, replies OK and
		/// starts waiting for the next request.
		/// </summary>
		static void Answer(IAsyncResult result)
		{
			(HttpListener sink, List<string> received) = ((HttpListener, List<string>))result.AsyncState;
			// After the listener has been disposed, the last pending callback returns here instead
			// of calling EndGetContext.
			if (!sink.IsListening)
			{
				return;
			}
			HttpListenerContext context = sink.EndGetContext(result);
			using (StreamReader body = new StreamReader(context.Request.InputStream))
			{
				lock (received)
				{
					received.Add(body.ReadToEnd());
				}
			}
			byte[] ok = System.Text.Encoding.UTF8.GetBytes("OK");
			context.Response.OutputStream.Write(ok, 0, ok.Length);
			context.Response.Close();
			sink.BeginGetContext(Answer, result.AsyncState);
		}
	}
}
