using System;
using System.IO;
using System.Linq;
using System.Text;
using Belvinia;
using Belvinia.Entities;
using Xunit;

namespace Game.Tests.Backend
{
	public class ContentTests : BackendTest
	{
		[Fact]
		public void The_data_files_are_listed_and_downloaded()
		{
			string dir = Path.Combine(ResourcesDir, "DefaultJsonFiles");
			// The text starts with a byte order mark and holds a non-ASCII letter; the download
			// below expects the mark gone and the letter kept.
			File.WriteAllText(Path.Combine(dir, "settings_data.json"), "\uFEFF{\"MaxEnergy\":30,\"Name\":\"Café\"}", new UTF8Encoding(false));
			File.WriteAllText(Path.Combine(dir, "xp_level_data.json"), "[{\"Level\":1,\"Xp\":0}]");
			NewPlayer("loader");

			var files = Call<FileHandler[]>((ok, err) => Sdk.Resources.Get(new Criteria(), ok, err));
			// Labels are the file names without .json; they are sorted because the order of the
			// listing is not checked.
			Assert.Equal(new[] { "settings_data", "xp_level_data" }, files.Select(f => f.label).OrderBy(l => l));
			var settings = files.Single(f => f.label == "settings_data");
			Call((ok, err) => settings.DownloadContent(ok, err));
			Assert.Equal("{\"MaxEnergy\":30,\"Name\":\"Café\"}", settings.ContentAsText);
			// A file no longer on the server: the download reports the server's error.
			settings.path = settings.path.Replace("settings_data", "gone_data");
			Fails<UndefinedObjectException>((ok, err) => settings.DownloadContent(ok, err));

			var levels = Call<FileHandler>((ok, err) => Sdk.Resources.GetSingleByLabel("xp_level_data", ok, err));
			Call((ok, err) => levels.DownloadContent(ok, err));
			Assert.Equal("[{\"Level\":1,\"Xp\":0}]", levels.ContentAsText);

			// A game older than the files' version gets none of them.
			Settings.GameVersion = "0.5";
			// The callback given to ok takes the found file and drops it, so the single-result
			// call fits Fails, which expects a call with no result.
			Fails<UndefinedObjectException>((ok, err) => Sdk.Resources.GetSingleByLabel<FileHandler>("xp_level_data", f => ok(), err));
		}

		[Fact]
		public void A_profile_subscribes_to_a_topic_changes_its_devices_and_unsubscribes()
		{
			Server.AddTopic("weekly_cup", "Cup news");
			NewPlayer("fan");
			// Assert.Single also proves the server lists only the one topic added above.
			var topic = Assert.Single(Call<Topic[]>((ok, err) => Sdk.Topics.Get(new Criteria(), ok, err)));
			Assert.Equal("weekly_cup", topic.name);

			Call((ok, err) => Sdk.Topics.Subscribe(topic.id, PushHelpers.CreateGCMSettings("acc", "reg-1"), ok, err));
			Assert.Equal(new[] { topic.id }, Call<string[]>((ok, err) => Sdk.Topics.GetMySubscribedTopics(ok, err)));
			// Only that the call succeeds is checked here; the subscription list is read again
			// only after unsubscribing.
			Call((ok, err) => Sdk.Topics.ModifySubscription(topic.id, new[] { PushHelpers.CreateGCMSettings("acc", "reg-2") }, new[] { PushHelpers.CreateGCMSettings("acc", "reg-1") }, ok, err));

			Call((ok, err) => Sdk.Topics.Unsubscribe(topic.id, ok, err));
			Assert.Empty(Call<string[]>((ok, err) => Sdk.Topics.GetMySubscribedTopics(ok, err)));
			// A second unsubscribe from the same topic is an error.
			Fails<UndefinedObjectException>((ok, err) => Sdk.Topics.Unsubscribe(topic.id, ok, err));
		}

		[Fact]
		public void Utils_give_the_platform_version_and_the_server_time()
		{
			Assert.Equal("2.2.2", Call<PlatformVersion>((ok, err) => Sdk.Utils.GetVersion(ok, err)).API_VERSION);
			var time = Call<DateTime>((ok, err) => Sdk.Utils.GetTime(ok, err));
			// Both times are compared in UTC, and the server's clock may differ from the local one
			// by up to a minute either way.
			Assert.InRange((time.ToUniversalTime() - DateTime.UtcNow).TotalSeconds, -60, 60);
		}
	}
}
