using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GameJoltAPI;
using GameJoltStandIn;
using Xunit;

// Settings is process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the Game Jolt stand-in once on a free loopback port and points the library at it.
	/// </summary>
	static class StandInServer
	{
		public static readonly StandIn Server = Start();

		static StandIn Start()
		{
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			var server = new StandIn(Path.Combine(AppContext.BaseDirectory, "seed.json"));
			server.Start(port);
			Settings.APIURL = "http://127.0.0.1:" + port + "/api/game/v1/";
			Settings.GameID = server.Data.game_id;
			Settings.GameKey = server.Data.key;
			return server;
		}

		/// <summary>Sets the user without authenticating, after the stand-in is up.</summary>
		public static void UseUser(string name, string token)
		{
			Assert.NotNull(Server);
			Settings.SetUser(name, token, false);
		}

		/// <summary>Runs start, which completes the source from an event, and waits for it.</summary>
		public static T Await<T>(Action<TaskCompletionSource<T>> start)
		{
			var done = new TaskCompletionSource<T>();
			start(done);
			Assert.True(done.Task.Wait(10000), "no event arrived");
			return done.Task.Result;
		}

		public static void Until(Func<bool> condition)
		{
			for (int i = 0; i < 200 && !condition(); i++)
				Thread.Sleep(50);
			Assert.True(condition());
		}
	}
}
