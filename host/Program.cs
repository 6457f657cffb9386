// The program's start: reads the settings, boots the game and feeds it the typed lines of standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		const string Usage =
			"usage: Host [--save <folder>] [--server <url>] [--app-id <id>] [--fb-user <id>] [--fb-friends <id:name[:installed],...>] [--seed <n>]\n" +
			"  or the environment: HOST_SAVE, HOST_SERVER, HOST_APP_ID, HOST_FB_USER, HOST_FB_FRIENDS, HOST_SEED";

		public static int Main(string[] args)
		{
			string save = Environment.GetEnvironmentVariable("HOST_SAVE") ?? "save";
			string server = Environment.GetEnvironmentVariable("HOST_SERVER");
			string appId = Environment.GetEnvironmentVariable("HOST_APP_ID");
			string fbUser = Environment.GetEnvironmentVariable("HOST_FB_USER");
			string friends = Environment.GetEnvironmentVariable("HOST_FB_FRIENDS");
			string seed = Environment.GetEnvironmentVariable("HOST_SEED");
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--save": save = value; i++; break;
					case "--server": server = value; i++; break;
					case "--app-id": appId = value; i++; break;
					case "--fb-user": fbUser = value; i++; break;
					case "--fb-friends": friends = value; i++; break;
					case "--seed": seed = value; i++; break;
					default: Console.Error.WriteLine(Usage); return 2;
				}
			}
			if (!string.IsNullOrEmpty(appId))
			{
				Inspector.ServerApplicationId = appId;
			}

			GameHost host = GameHost.Boot(save, string.IsNullOrEmpty(server) ? null : server, Friends(friends));
			if (!string.IsNullOrEmpty(fbUser))
			{
				// The Facebook stand-in's own user, so two runs on one server can be two Facebook friends.
				FB.StandInUserId = fbUser;
			}
			if (!string.IsNullOrEmpty(seed))
			{
				// The engine's random numbers (boards, draws) start from this seed, so a script meets the same boards each run.
				UnityEngine.Random.seed = int.Parse(seed);
			}
			Console.WriteLine("[host] save folder " + Application.persistentDataPath + (server != null ? ", server " + server : ", no server") + "; 'help' lists the commands");
			if (Console.IsInputRedirected)
			{
				// A script: the game runs only as its lines say (frames, wait), so a run is the same every time.
				string line;
				while ((line = Console.ReadLine()) != null && host.RunCommand(line))
				{
				}
			}
			else
			{
				// A player at the terminal: the game runs in real time between the typed lines.
				BlockingCollection<string> lines = new BlockingCollection<string>();
				Thread reader = new Thread(() =>
				{
					string typed;
					while ((typed = Console.ReadLine()) != null)
					{
						lines.Add(typed);
					}
					lines.CompleteAdding();
				}) { IsBackground = true };
				reader.Start();
				Stopwatch clock = Stopwatch.StartNew();
				long frames = 0;
				while (!lines.IsCompleted)
				{
					if (lines.TryTake(out string typed) && !host.RunCommand(typed))
					{
						break;
					}
					if (clock.Elapsed.TotalSeconds >= frames * StandInEngine.FrameTime)
					{
						host.Step(1);
						frames++;
					}
					else
					{
						Thread.Sleep(2);
					}
				}
			}
			host.Quit();
			return 0;
		}

		// "id:name[:installed],..."
		static List<FB.StandInFriend> Friends(string setting)
		{
			return (setting ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(':')).Select(p => new FB.StandInFriend
			{
				Id = p[0].Trim(),
				Name = p.Length > 1 ? p[1].Trim() : p[0].Trim(),
				Installed = p.Length > 2 && p[2].Trim() == "installed",
			}).ToList();
		}
	}
}
