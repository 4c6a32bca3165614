/*
 * Calls each library job in turn and prints what comes back. One AutoResetEvent links the steps:
 * every handler sets it, and the main thread waits on it for up to 5 s after each request, so
 * replies that arrive asynchronously are taken one at a time. If a wait times out, the program
 * simply goes on to the next step. Handlers are never removed, so a late reply can release a later
 * wait.
 */
using System;
using System.Linq;
using System.Threading;

using GameJoltAPI;

namespace GameJoltAPI.Example
{
	/// <summary>
	/// Runs each job of the library once and prints what its event hands back.
	/// Arguments: game_id game_key username token [user_id ...]; GAMEJOLT_API_URL sets the server.
	/// </summary>
	class Program
	{
		/// <summary>
		/// It starts unsignalled, and each successful WaitOne resets it, so one Set releases
		/// exactly one wait.
		/// </summary>
		static AutoResetEvent done = new AutoResetEvent(false);

		static void Main(string[] args)
		{
			Settings.GameID = args[0];
			Settings.GameKey = args[1];
			// The handler is attached before SetUser so that the validation reply cannot arrive
			// unseen.
			Settings.OnValidatedUser += (s, e) => done.Set();
			Settings.SetUser(args[2], args[3]);
			done.WaitOne(5000);
			Console.WriteLine("Validated: " + Settings.Validated);

			var users = new UserClient();
			users.OnFetchComplete += (s, e) => { foreach (var u in e.Users) Console.WriteLine("User " + u.ID + ": " + u.Username + " (" + u.DisplayName + ")"); done.Set(); };
			users.OnFetchError += (s, e) => { Console.WriteLine("User fetch failed"); done.Set(); };
			users.FetchUser();
			done.WaitOne(5000);
			if (args.Length > 4)
			{
				// Every argument after the fourth is passed on as a user id.
				users.FetchUsersByID(args.Skip(4).ToList());
				done.WaitOne(5000);
			}

			var trophies = new TrophyClient();
			Trophy first = null;
			// ?? keeps the first trophy from the first fetch that returned any, which is the
			// unfiltered fetch.
			trophies.OnFetchComplete += (s, e) => { foreach (var t in e.Trophies) Console.WriteLine("Trophy " + t.ID + ": " + t.Title + ", achieved " + t.Achieved); first = first ?? e.Trophies.FirstOrDefault(); done.Set(); };
			trophies.OnFetchError += (s, e) => { Console.WriteLine("Trophy fetch failed"); done.Set(); };
			trophies.OnAchievementComplete += (s, e) => { Console.WriteLine("Achieved: " + s); done.Set(); };
			trophies.OnAchievementError += (s, e) => { Console.WriteLine("Not achieved: " + s); done.Set(); };
			Console.WriteLine("All trophies:");
			trophies.FetchTrophies(null);
			done.WaitOne(5000);
			Console.WriteLine("Achieved trophies:");
			trophies.FetchTrophies(true);
			done.WaitOne(5000);
			if (first != null)
			{
				trophies.AchieveTrophy(first.ID);
				done.WaitOne(5000);
			}

			var session = new SessionClient();
			// PingOnStatusChange is set before Status, so the status change is the one that pings.
			session.PingOnStatusChange = true;
			session.Status = SessionStatus.Idle;
			session.Close();
			// Waits for the close request to be answered.
			NetworkAccess.StartConnection();
			// The slot is released straight away, which puts the semaphore back to a count of 1.
			NetworkAccess.FinishConnection();
			Console.WriteLine("Session opened, set idle and closed");
		}
	}
}
