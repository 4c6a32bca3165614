using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Bee_Runner_3000;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Game1 running its own loop on a thread of its own. Its updates run the tests' work on that
	/// thread, and hand on to Game1.Update only for the frames a test asks for.
	/// </summary>
	class TestGame : Game1
	{
		public BlockingCollection<Action> m_work = new BlockingCollection<Action>();
		public int m_iFrames;

		protected override void Update(GameTime gameTime)
		{
			while (m_work.TryTake(out Action work))
				work();
			if (m_iFrames > 0)
			{
				m_iFrames--;
				base.Update(gameTime);
			}
		}
	}

	/// <summary>
	/// The one game of the test run, with keys brought to its window by xdotool.
	/// </summary>
	static class GameThread
	{
		public static readonly TestGame Game = Start();

		static TestGame Start()
		{
			var made = new TaskCompletionSource<TestGame>();
			new Thread(() =>
			{
				var game = new TestGame();
				made.SetResult(game);
				game.Run();
			}) { IsBackground = true }.Start();
			var result = made.Task.GetAwaiter().GetResult();
			XDoTool("search --sync --onlyvisible --name testhost mousemove --window %1 100 100 click 1");
			result.m_iFrames = 1;
			return result;
		}

		/// <summary>Runs the action on the game's thread and waits for it.</summary>
		public static void Run(Action action)
		{
			Assert.NotNull(Game);
			var done = new TaskCompletionSource<bool>();
			Game.m_work.Add(() =>
			{
				try { action(); done.SetResult(true); }
				catch (Exception e) { done.SetException(e); }
			});
			Assert.True(Task.WhenAny(done.Task, Task.Delay(30000)).Result == done.Task, "the game stopped");
			done.Task.GetAwaiter().GetResult();
		}

		/// <summary>Lets the game run its next frames through Game1.Update.</summary>
		public static void Frames(int frames)
		{
			Run(() => Game.m_iFrames = frames);
			StandInServer.Until(() => Game.m_iFrames == 0);
		}

		static void XDoTool(string args)
		{
			Process.Start("xdotool", args).WaitForExit();
		}

		/// <summary>Sends a key's "keydown" or "keyup" and lets the game read it.</summary>
		public static void Key(string upOrDown, string key)
		{
			XDoTool(upOrDown + " " + key);
			Frames(2);
		}

		public static void Press(string key)
		{
			Key("keydown", key);
			Key("keyup", key);
		}

		public static string Top()
		{
			string name = null;
			Run(() => name = ((Stack<State>)typeof(StateManager).GetField("m_stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<StateManager>.Instance)).Peek().m_sName);
			return name;
		}
	}
}
