// Stand-in of the game's backend server (the maker's server the Belvinia SDK talks to): the console
// program. Usage: BelviniaServer [port] [--app ID] [--resources DIR] [--leaderboard NAME]... [--topic NAME]... [--labels a,b]
using System;
using System.Collections.Generic;
using System.Threading;

namespace BelviniaServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 5080;
			string app = Server.DefaultApplicationId, resources = null;
			var leaderboards = new List<string>();
			var topics = new List<string>();
			HashSet<string> labels = null;
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--app": app = value; i++; break;
					case "--resources": resources = value; i++; break;
					case "--leaderboard": leaderboards.Add(value); i++; break;
					case "--topic": topics.Add(value); i++; break;
					case "--labels": labels = new HashSet<string>(value.Split(',')); i++; break;
					default:
						if (!int.TryParse(args[i], out port))
						{
							Console.Error.WriteLine("usage: BelviniaServer [port] [--app ID] [--resources DIR] [--leaderboard NAME]... [--topic NAME]... [--labels a,b]");
							return 2;
						}
						break;
				}
			}
			// The game looks up its one leaderboard by this name (NetworkManagerUnity).
			if (leaderboards.Count == 0) leaderboards.Add("LB_GLOBAL");
			using (var server = new Server(resources, app))
			{
				server.FileLabels = labels;
				foreach (var name in leaderboards) server.AddLeaderboard(name);
				foreach (var name in topics) server.AddTopic(name);
				server.Log = Console.WriteLine;
				server.Start(port);
				Console.WriteLine("Listening on " + server.BaseUrl + " for application " + app + "; resources: " + (server.ResourcesPath ?? "none"));
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
			return 0;
		}
	}
}
