/*
 * xUnit tests that run the library against StandInServer, imported through using static for
 * UseUser, Await, Until and Server. Each test picks a user and starts a request inside Await, and
 * an event handler completes the result with TrySetResult. The expected data must exist on the
 * server: alice, bob and cara with their tokens, bob as id 2, and three trophies including 10, 11
 * and 12. Settings is static and shared by all tests, so tests restore or unsubscribe what they
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameJoltAPI;
using Xunit;
using static Tests.StandInServer;

namespace Tests
{
	public class GameJoltAPITests
	{
		/// <summary>
		/// Validation state is in static Settings, so this returns whatever Validated holds when
		/// the validation event fires.
		/// </summary>
		static bool Validate(string name, string token)
		{
			UseUser(name, token);
			return Await<bool>(done =>
			{
				EventHandler ok = null;
				// ok is declared as null first so the lambda can remove itself. Without this, a
				// later validation in another test would try to complete this finished wait.
				ok = (s, e) => { Settings.OnValidatedUser -= ok; done.TrySetResult(Settings.Validated); };
				Settings.OnValidatedUser += ok;
				Settings.SetUser(name, token);
			});
		}

		[Fact]
		public void AuthenticationAcceptsTheRightTokenAndRefusesAWrongOne()
		{
			Assert.True(Validate("alice", "alice-token"));

			var client = new UserClient();
			// If the complete event fires at all, the test fails.
			client.OnAuthenticationComplete += (s, e) => Assert.Fail("a wrong token was accepted");
			var reply = Await<string>(done =>
			{
				client.OnAuthenticationError += (s, e) => done.TrySetResult((string)s);
				client.AuthenticateUser("alice", "bob-token");
			});
			// The error event's sender is the raw reply. The server answers a bad token with
			// "FAILURE", a line break and the reason.
			Assert.StartsWith("FAILURE", reply);
		}

		[Fact]
		public void ChangingUserOrTokenDropsValidation()
		{
			int changes = 0;
			System.ComponentModel.PropertyChangedEventHandler count = (s, e) => changes++;
			Settings.UserValidationChanged += count;
			try
			{
				Assert.True(Validate("alice", "alice-token"));
				Settings.Token = "other";
				Assert.False(Settings.Validated);
				Assert.True(Validate("alice", "alice-token"));
				Settings.Username = "bob";
				Assert.False(Settings.Validated);
				// Each validation and each drop raises it once.
				Assert.Equal(4, changes);
			}
			finally
			{
				// The handler is removed in finally so that it does not keep counting changes in
				// other tests.
				Settings.UserValidationChanged -= count;
			}
		}

		/// <summary>
		/// The result is null when the error event fires, which lets the test at 969 check for
		/// failure.
		/// </summary>
		static List<User> FetchUsers(Action<UserClient> fetch)
		{
			var client = new UserClient();
			return Await<List<User>>(done =>
			{
				client.OnFetchComplete += (s, e) => done.TrySetResult(e.Users);
				client.OnFetchError += (s, e) => done.TrySetResult(null);
				fetch(client);
			});
		}

		[Fact]
		public void UsersAreFetchedByNameAndByIds()
		{
			UseUser("bob", "bob-token");
			// With no ids given, the server looks the user up by the current username.
			var bob = Assert.Single(FetchUsers(c => c.FetchUser()));
			Assert.Equal("Bob Birch", bob.DisplayName);
			Assert.Equal("2", bob.ID);

			var users = FetchUsers(c => c.FetchUsersByID(new List<string> { "1", "3" }));
			// Users come back in the server's stored order, not in the order the ids were
			// requested.
			Assert.Equal(new[] { "alice", "cara" }, users.Select(u => u.Username));
		}

		[Fact]
		public void TrophiesAreFetchedFilteredAndAchieved()
		{
			UseUser("cara", "cara-token");
			var client = new TrophyClient();
			// Each fetch unsubscribes its handler when the reply arrives, so the same client's
			// OnFetchComplete serves all four fetches.
			Func<Action, List<Trophy>> fetch = start => Await<List<Trophy>>(done =>
			{
				TrophyEventHandler ok = null;
				ok = (s, e) => { client.OnFetchComplete -= ok; done.TrySetResult(e.Trophies); };
				client.OnFetchComplete += ok;
				start();
			});

			// null means no achieved filter, so all three trophies come back.
			Assert.Equal(3, fetch(() => client.FetchTrophies(null)).Count);
			Assert.Equal(new[] { "10", "12" }, fetch(() => client.FetchTrophies(new List<string> { "10", "12" })).Select(t => t.ID));

			var reply = Await<string>(done =>
			{
				client.OnAchievementComplete += (s, e) => done.TrySetResult((string)s);
				client.AchieveTrophy("11");
			});
			Assert.Equal("SUCCESS", reply);

			// Achievements are kept on the server per username, so only trophy 11, just achieved
			// by cara, passes the true filter.
			var achieved = Assert.Single(fetch(() => client.FetchTrophies(true)));
			Assert.Equal("11", achieved.ID);
			Assert.True(achieved.Achieved);
			Assert.DoesNotContain(fetch(() => client.FetchTrophies(false)), t => t.ID == "11");
		}

		[Fact]
		public void RequestsThatFailRaiseTheErrorEvents()
		{
			UseUser("alice", "alice-token");
			// Port 0 makes the OS choose a free port. After Stop nothing listens there, so every
			// request fails to connect.
			var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			string url = Settings.APIURL;
			Settings.APIURL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)free.LocalEndpoint).Port + "/api/game/v1/";
			free.Stop();
			try
			{
				var trophies = new TrophyClient();
				Await<bool>(done => { trophies.OnFetchError += (s, e) => done.TrySetResult(true); trophies.FetchTrophies(null); });
				Await<bool>(done => { trophies.OnAchievementError += (s, e) => done.TrySetResult(true); trophies.AchieveTrophy("11"); });
				Assert.Null(FetchUsers(c => c.FetchUser()));
				var users = new UserClient();
				Await<bool>(done => { users.OnAuthenticationError += (s, e) => done.TrySetResult(true); users.AuthenticateUser(); });
			}
			finally
			{
				// APIURL is static, so it is restored for the other tests.
				Settings.APIURL = url;
			}
		}

		[Fact]
		public void SessionOpensPingsOnStatusChangeAndCloses()
		{
			UseUser("alice", "alice-token");
			var session = new SessionClient();
			// No request is made before this wait; constructing the client is expected to open the
			// session as "active".
			Until(() => Server.Sessions.TryGetValue("alice", out var s) && s == "active");
			session.PingOnStatusChange = true;
			session.Status = SessionStatus.Idle;
			// The status arrives at the server in lowercase.
			Until(() => Server.Sessions["alice"] == "idle");
			session.Close();
			Until(() => !Server.Sessions.ContainsKey("alice"));
		}

		[Fact]
		public void SignatureIsTheLowercaseMd5OfUrlAndKey()
		{
			Assert.NotNull(Server);
			// The expected hash depends on the game key currently held in Settings.
			Assert.Equal("04682d0354472264f806d9ceda7cab52", Settings.Signiture("http://127.0.0.1/api/game/v1/users/?format=json&game_id=5"));
		}
	}
}
