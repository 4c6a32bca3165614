/*
 * xUnit tests that play the game through GameThread helpers (Top, Press, Key, Frames, Run). They
 * inspect the sprite list and PlayState's private fields by reflection. Code that touches game
 * objects is wrapped in Run. Sprites are found by texture file name. Update drives one frame of
 * the top state directly, and ClearPath moves trees and pickups out of the way so a run isn't cut
 * short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bee_Runner_3000;
using Microsoft.Xna.Framework;
using Xunit;
using static Tests.GameThread;

namespace Tests
{
	public class GameTests
	{
		/// <summary>
		/// Among the trees.png sprites, only the bee tree uses this UV.
		/// </summary>
		static readonly Rectangle BeeTreeUV = new Rectangle(0, 0, 133, 133);

		static List<Sprite> Sprites(string texture)
		{
			return Singleton<SpriteManager>.Instance.GetSprites().Where(s => s.GetTextureName() == texture).ToList();
		}

		static Sprite Player()
		{
			// Single checks that exactly one sprite uses either player texture, so a suit change
			// must replace the player sprite rather than add a second one.
			return Singleton<SpriteManager>.Instance.GetSprites().Single(s => s.GetTextureName() == "thecage.png" || s.GetTextureName() == "cageBearRun.png");
		}

		static T Field<T>(string name)
		{
			// This reads StateManager's private m_states and then the named private field of the
			// registered "Play" instance. The name must match a PlayState field exactly.
			var states = (Dictionary<string, State>)typeof(StateManager).GetField("m_states", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<StateManager>.Instance);
			return (T)typeof(PlayState).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(states["Play"]);
		}

		/// <summary>One frame of play at 60 frames a second.</summary>
		static void Update()
		{
			// In Game1's scale of seconds × 3600, 60 is one 1/60 s frame.
			Singleton<StateManager>.Instance.Update(60);
		}

		/// <summary>Moves the trees and pickups far below the screen.</summary>
		static void ClearPath()
		{
			// This is a substring test on one space-separated string, so any texture name
			// contained in it matches.
			foreach (var s in Singleton<SpriteManager>.Instance.GetSprites().Where(s => "trees.png sharkbag.png bearsuit.png girl.png".Contains(s.GetTextureName())))
				s.SetPos(0, 100000);
		}

		/// <summary>Runs frames of play with a clear path.</summary>
		static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				// The path is cleared before every frame, not just once.
				ClearPath();
				Update();
			}
		}

		/// <summary>Puts the sprite's lower part around the player's top-left corner.</summary>
		static void AtPlayer(Sprite s)
		{
			// Placing the sprite 10 px up and to the left of the player makes the two areas
			// overlap.
			s.SetPos(Player().GetPos().X - 10, Player().GetPos().Y - 10);
		}

		/// <summary>Puts the tree so the player's feet stand 10 px above its base.</summary>
		static void TreeAtFeet(Sprite tree)
		{
			var p = Player();
			// Example: a player at y 310, 100 high, and a tree 200 high put the tree at y 220. Its
			// base is then at 420, 10 px below the feet at 410.
			tree.SetPos(p.GetPos().X - 10, p.GetPos().Y + p.GetSize().Y - tree.GetSize().Y + 10);
		}

		static void ToMenu()
		{
			// Escape leaves Play, and Return moves on from the message states.
			while (Top() != "Menu")
				Press(Top() == "Play" ? "Escape" : "Return");
			// Only glyphs may remain on the menu, which shows the play sprites were cleared.
			Run(() => Assert.All(Singleton<SpriteManager>.Instance.GetSprites(), s => Assert.Equal("font.png", s.GetTextureName())));
		}

		/// <summary>Starts a run from the menu and lets it get moving through Game1's updates.</summary>
		static void StartRun()
		{
			ToMenu();
			Press("Return");
			Assert.Equal("Play", Top());
			Run(ClearPath);
			// These frames run through Game1's own updates rather than the direct Update helper.
			Frames(100);
			Run(() => Assert.True(Field<int>("speed") > 0));
		}

		[Fact]
		public void EnterStartsARunAndEscapeReturnsToTheMenu()
		{
			ToMenu();
			Press("Return");
			Assert.Equal("Play", Top());
			Press("Escape");
			ToMenu();
			Assert.Equal("Menu", Top());
		}

		[Fact]
		public void ARunScrollsScoresAnimatesAndSpeedsUpToTopSpeed()
		{
			StartRun();
			Run(() =>
			{
				Assert.True(Sprites("gamebg1.png")[0].GetPos().Y < 0);
				var uvs = new HashSet<Rectangle>();
				int last = Field<int>("speed");
				// The 20000 limit ends the loop if top speed is never reached.
				for (int i = 0; i < 20000 && last < 20; i++)
				{
					Step(1);
					uvs.Add(Player().GetUV());
					int speed = Field<int>("speed"), score = Field<int>("iScore");
					// Speed never drops and rises by at most 1 per frame.
					Assert.InRange(speed - last, 0, 1);
					// The cap is 10 up to a score of 50000, 15 up to 100000 and 20 after that.
					Assert.True(speed <= (score > 100000 ? 20 : score > 50000 ? 15 : 10));
					last = speed;
				}
				Assert.Equal(20, last);
				// The player's run animation must show 9 distinct frames.
				Assert.Equal(9, uvs.Count);
				// "Score N" without the space, at the top.
				Assert.Equal(5 + Field<int>("iScore").ToString().Length, Sprites("font.png").Count(s => s.GetPos().Y == 50));
			});
		}

		[Fact]
		public void ThePlayerSteersInsideTheFieldAndATreeCarriesThemUp()
		{
			StartRun();
			float x = 0;
			Run(() => x = Player().GetPos().X);
			Key("keydown", "Right");
			Frames(5);
			Key("keyup", "Right");
			Run(() =>
			{
				Assert.True(Player().GetPos().X > x);
				Player().SetPos(720 - Player().GetSize().X, 310);
			});
			Key("keydown", "Right");
			Key("keyup", "Right");
			Run(() =>
			{
				// At the right edge, one more Right press must not move the player past 720 minus
				// its width.
				Assert.Equal(720 - Player().GetSize().X, Player().GetPos().X);
				var tree = Sprites("trees.png").First(t => t.GetUV() != BeeTreeUV);
				TreeAtFeet(tree);
				float y = Player().GetPos().Y, treeY = tree.GetPos().Y;
				Update();
				Assert.True(Player().GetPos().Y < y);
				// In that frame the player moves by exactly as much as the tree.
				Assert.Equal(tree.GetPos().Y - treeY, Player().GetPos().Y - y);
			});
		}

		[Fact]
		public void TheBeeTreeHoldsThePlayerForTenPressesOfSpace()
		{
			StartRun();
			Run(() =>
			{
				var beeTree = Sprites("trees.png").First(t => t.GetUV() == BeeTreeUV);
				TreeAtFeet(beeTree);
				Update();
				// The tree is moved away after the hit, so the hold must last without it.
				beeTree.SetPos(0, 100000);
				Update();
				Assert.True(Field<bool>("beeTreeHit"));
				// The count, "10", over the player.
				Assert.Equal(2, Sprites("font.png").Count(s => s.GetPos().Y != 50));
			});
			// The count starts at 10 and each press takes off one, so nine presses leave 1.
			for (int i = 0; i < 9; i++)
				Press("space");
			Run(() => Assert.Equal(1, Field<int>("keyAmount")));
			Press("space");
			Run(() =>
			{
				Assert.False(Field<bool>("beeTreeHit"));
				Assert.Equal(0, Sprites("font.png").Count(s => s.GetPos().Y != 50));
			});
		}

		[Fact]
		public void TheSharkBagTheBearSuitAndTheGirlScore()
		{
			StartRun();
			Run(() =>
			{
				// A frame first adds speed to the score. Example: iScore 990 and speed 10 give
				// 1000, the shark bag adds a tenth for 1100, and "+100" is drawn as 4 glyphs.
				int score = Field<int>("iScore") + Field<int>("speed");
				AtPlayer(Sprites("sharkbag.png")[0]);
				Update();
				Assert.Equal(score + score / 10, Field<int>("iScore"));
				Assert.Equal(("+" + score / 10).Length, Sprites("font.png").Count(s => s.GetPos().Y != 50));

				int speed = Field<int>("speed");
				AtPlayer(Sprites("bearsuit.png")[0]);
				Update();
				Step(10);
				Assert.Equal("cageBearRun.png", Player().GetTextureName());
				Assert.True(Field<int>("speed") > speed);
				Assert.True(Sprites("girl.png")[0].Visibility);

				// Trees no longer stop the player.
				float y = Player().GetPos().Y;
				TreeAtFeet(Sprites("trees.png").First(t => t.GetUV() != BeeTreeUV));
				Update();
				Assert.Equal(y, Player().GetPos().Y);

				score = Field<int>("iScore");
				AtPlayer(Sprites("girl.png")[0]);
				Update();
				// The girl is worth 5000, and the range leaves room for the frame's own speed
				// added on top.
				Assert.InRange(Field<int>("iScore") - score, 5000, 5100);
				Assert.Equal("thecage.png", Player().GetTextureName());
				Assert.False(Field<bool>("bBearSuit"));
			});
		}

		[Fact]
		public void PushedOffTheTopTheRunEndsAndItsScoreIsSent()
		{
			Assert.NotNull(StandInServer.Server);
			GameJoltAPI.Settings.SetUser("alice", "alice-token", false);
			StartRun();
			Run(() =>
			{
				// A y of -100 puts the player above the top of the screen, which ends the run on
				// the next update.
				Player().SetPos(345, -100);
				Update();
			});
			Assert.Equal("GameOver", Top());
			string score = Field<int>("iScore").ToString();
			// The score is sent asynchronously, so the test waits until the server has queued "N
			// points" with sort value N.
			StandInServer.Until(() => StandInServer.Server.Scores.Contains(("alice", score + " points", score)));
			// GameOver draws over the play sprites and leaves them in place.
			Run(() => Assert.NotEmpty(Sprites("gamebg1.png")));
			Press("Return");
			ToMenu();
			Assert.Equal("Menu", Top());
		}
	}
}
