/*
 * Runs one round of a vertical scroller. Each Update call ramps the scroll speed, reads keyboard
 * and gamepad input in KeyCheck, tests the player against trees and pickups in CollisionCheck,
 * then scrolls and recycles the scenery in MoveScene. These methods share the fields for speed,
 * score and the bee-tree and bear-suit flags, so the order of calls inside Update decides which
 * values each step sees. Initialise rebuilds every sprite, list, counter and sound instance, both
 * at construction and on each EnterState. The round ends when the player drifts above the top of
 * the screen or Escape is pressed, and ExitState then hands control to the StateManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Bee_Runner_3000
{
    /// <summary>
    /// Game state registered under the name "Play"; the StateManager drives it through EnterState,
    /// Update and ExitState.
    /// </summary>
    class PlayState : State
    {
        /// <summary>
        /// Window client size captured in Initialise; it is used only to decide when the floating
        /// bonus text has left the screen.
        /// </summary>
        Vector2 screenSize;
        Sprite BG1, BG2, bees, bees2,
            playerSprite, playerSpriteNormal, playerBearSuit, sharkBg, bearSuit, girlSprite;
        /// <summary>
        /// Supplies animation frames only: its UV rectangle is copied onto playerSprite at the
        /// start of every Update, and playerSprite is what moves and collides.
        /// </summary>
        AnimatedSprite playerAnimation;

        /// <summary>
        /// beeText and sharkBagText are built by copying scoreText, so all three share the font
        /// loaded once in Initialise.
        /// </summary>
        Text scoreText, beeText, sharkBagText;

        SoundEffect sharkSound;
        SoundEffectInstance sharkSoundInstance;
        SoundEffect screamSound;
        SoundEffectInstance screamSoundInstance;
        SoundEffect beeTreeSound;
        SoundEffectInstance beeTreeSoundInstance;

        /// <summary>
        /// Ramp accumulator for the scroll speed; it starts at 0.8 and each time it reaches 1.0 it
        /// is reset and speed steps up.
        /// </summary>
        float timer;

        /// <summary>
        /// speed is the scroll rate applied to all scenery. prevSpeedb stores the speed reached by
        /// the normal ramp and is restored whenever the bear suit is off. topSpeed caps the ramp
        /// and is raised by score thresholds.
        /// </summary>
        int speed, prevSpeed, prevSpeedb, topSpeed;

        /// <summary>
        /// Per-frame movement step for the player, recomputed every Update as 0.09 × fTimeStep; for
        /// example, a step of 60 gives 5.4 pixels.
        /// </summary>
        float playerSpeed;
        /// <summary>
        /// Two independent rows of six trees; index 4 in each row uses the source rectangle
        /// (0,0,133,133), which CollisionCheck uses to tell that tree apart.
        /// </summary>
        List<Sprite> trees1, trees2;
        /// <summary>
        /// Cleared by CollisionCheck whenever the player overlaps a tree. While it is false, down
        /// movement is refused and MoveScene carries the player upward with the scenery.
        /// </summary>
        bool bAllowMove;

        /// <summary>
        /// keyAmount is the number of Space/A releases still needed to break free after beeTreeHit
        /// is set; it restarts at 10 on every hit.
        /// </summary>
        int iScore, keyAmount;
        bool beeTreeHit;

        /// <summary>
        /// Edge-detection latch for the escape button: a press sets it, and only the following
        /// release counts down keyAmount.
        /// </summary>
        bool bSpaceDown;
        bool bSpeedUp;
        bool bSharkText;
        /// <summary>
        /// True while the bear suit pickup is active. Trees are ignored, the girl sprite is shown
        /// and scrolls, and speed gets the temporary boost.
        /// </summary>
        bool bBearSuit;
        bool bGirlHit;
        float fTime;

        /// <summary>
        /// Anchor of the floating "+N" bonus text. It drifts upward in MoveScene on its own,
        /// independent of the scroll speed.
        /// </summary>
        Vector2 sharkTextLoc;
        /// <summary>
        /// Time spent in the bear suit, grown by fTimeStep/60 per frame; the boost phase lasts
        /// while it is at most 80.
        /// </summary>
        float bearTimer;

        /// <summary>
        /// Running total of speed added by the bear suit boost, so the same amount can be taken
        /// back off afterwards.
        /// </summary>
        float increasedAmount;

        /// <summary>
        /// Value shown by the "+N" text: one tenth of the score for a shark bag, or 5000 for the
        /// girl.
        /// </summary>
        int scoreAddAmount;

        /// <summary>
        /// Target state name recorded by GoToState and read by ExitState to choose between the
        /// score upload and clearing the sprites.
        /// </summary>
        string StateToGo;
        public PlayState()
        {
            // Sets the name before Initialise builds the sprites; EnterState then runs Initialise
            // again on each entry.
            SetStateName("Play");
            Initialise();
        }
        public override void EnterState()
        {
            // Every entry restarts the round from scratch: new sprites, trees, counters and sound
            // instances.
            Initialise();
        }
        public override void Initialise()
        {
            Random r = new Random();
            Random r2 = new Random();

            // Window size is read from the current game's client bounds rather than from the fixed
            // 720-wide play area used elsewhere.
            screenSize = new Vector2(Singleton<StateManager>.Instance.m_currentGame.Window.ClientBounds.Width, Singleton<StateManager>.Instance.m_currentGame.Window.ClientBounds.Height);

            // Both backgrounds use the same texture. BG1 shows source rows 0–750 at y 0, and BG2
            // shows rows 750–1500 directly below it, so together they form one 1500-pixel strip
            // that MoveScene wraps.
            BG1 = Singleton<SpriteManager>.Instance.CreateSprite(Singleton<StateManager>.Instance.m_currentGame, "gamebg1.png", new Rectangle(0, 0, 720, 750), new Rectangle(0, 0, 720, 750));
            BG2 = Singleton<SpriteManager>.Instance.CreateSprite(Singleton<StateManager>.Instance.m_currentGame, "gamebg1.png", new Rectangle(0, 750, 720, 750), new Rectangle(0, 750, 720, 750));

            Game1 gTemp = Singleton<StateManager>.Instance.m_currentGame;
            bees = Singleton<SpriteManager>.Instance.CreateSprite(gTemp, "bees.png", new Rectangle(0, 0,
                720, 50));
            // Second bee strip copied from the first. Together with the SetPos to x −720 below,
            // the two strips sit side by side and cycle horizontally in Update.
            bees2 = Singleton<SpriteManager>.Instance.CreateSprite(bees);

            sharkBg = Singleton<SpriteManager>.Instance.CreateSprite(
                Singleton<StateManager>.Instance.m_currentGame,
                "sharkbag.png",
                new Rectangle(0, 0, 50, 50));

            bearSuit = Singleton<SpriteManager>.Instance.CreateSprite(
                Singleton<StateManager>.Instance.m_currentGame,
                "bearsuit.png",
                new Rectangle(0, 0, 70, 35));

            girlSprite = Singleton<SpriteManager>.Instance.CreateSprite(
                Singleton<StateManager>.Instance.m_currentGame,
                "girl.png",
                new Rectangle(0, 0, 30, 90));

            // Pickups start below the visible area and scroll up into view. Random.Next excludes
            // its upper bound, so the shark bag lands at y 720–1399, the bear suit at 720–3999 and
            // the girl at 1400–2499. The X range keeps each pickup fully inside the 720-pixel
            // width.
            sharkBg.SetPos(
                r.Next(0, (int)(720 - sharkBg.GetSize().X)),
                r2.Next(720, 1400));

            bearSuit.SetPos(
                r.Next(0, (int)(720 - bearSuit.GetSize().X)),
                r2.Next(720, 4000));

            girlSprite.SetPos(
                r.Next(0, (int)(720 - girlSprite.GetSize().X)),
                r2.Next(1400, 2500));

            // The girl stays hidden and does not scroll until a bear suit is collected.
            girlSprite.Visibility = false;

            //for bees
            bees2.SetPos(-720, 0);

            AnimData anim = new AnimData();
            // Frame layout for the player's run cycle; playerAnimation is placed at the same
            // rectangle as playerSprite.
            anim.CreateData(0.0f, true, 9, 1280, 1280, 256, 595);
            playerAnimation = new AnimatedSprite(Singleton<StateManager>.Instance.m_currentGame, "thecage.png", new Rectangle(345, 310, 50, 120), anim);
            playerSprite = Singleton<SpriteManager>.Instance.CreateSprite(
                Singleton<StateManager>.Instance.m_currentGame,
                "thecage.png",
                new Rectangle(345, 310, 50, 120));
            // Copies kept only as texture holders. playerSpriteNormal preserves the starting
            // texture, and playerBearSuit holds the bear-run texture; playerSprite swaps between
            // them when the suit starts and ends.
            playerSpriteNormal = new Sprite(playerSprite);
            playerBearSuit = new Sprite(Singleton<StateManager>.Instance.m_currentGame,
                "cageBearRun.png",
                new Rectangle(345, 310, 50, 120));

            trees1 = new List<Sprite>();
            // One random spacing is drawn per row, so the six trees in trees1 sit at y = 0, s, 2s
            // … 5s with s in 50–139. For example, s = 100 gives rows at 0, 100, …, 500.
            int iYAmount = r2.Next(50, 140);
            for (int i = 0; i < 6; i++)
            {
                int randX = r.Next(-20,700);
                Sprite sTemp;
                // Index 4 gets the 133×133 source rectangle, the one CollisionCheck compares
                // against to trigger beeTreeHit; the other five use the second tree image.
                if (i == 4)
                {
                    sTemp = Singleton<SpriteManager>.Instance.CreateSprite(Singleton<StateManager>.Instance.m_currentGame,
                        "trees.png",
                        new Rectangle(randX, i * iYAmount, 85, 105), new Rectangle(0, 0, 133, 133));
                }
                else
                {
                    sTemp = Singleton<SpriteManager>.Instance.CreateSprite(Singleton<StateManager>.Instance.m_currentGame,
                        "trees.png",
                        new Rectangle(randX, i * iYAmount, 95, 115), new Rectangle(135, 0, 120, 151));

                }
                trees1.Add(sTemp);
            }
            trees2 = new List<Sprite>();
            // The second row uses a spacing of 720–1399, so its trees start far below the screen.
            // Its last tree sits at 3600–6995, and it only wraps once that tree has scrolled past
            // the top.
            iYAmount = r2.Next(720, 1400);
            for (int i = 0; i < 6; i++)
            {
                int randX = r.Next(-20, 700);
                Sprite sTemp;
                if (i == 4)
                {
                    sTemp = Singleton<SpriteManager>.Instance.CreateSprite(Singleton<StateManager>.Instance.m_currentGame,
                        "trees.png",
                        new Rectangle(randX, i * iYAmount, 85, 105), new Rectangle(0, 0, 133, 133));
                }
                else
                {
                    sTemp = Singleton<SpriteManager>.Instance.CreateSprite(Singleton<StateManager>.Instance.m_currentGame,
                        "trees.png",
                        new Rectangle(randX, i * iYAmount, 95, 115), new Rectangle(135, 0, 120, 151));

                }
                trees2.Add(sTemp);
            }

            // Starting at 0.8 means the first speed step comes after 0.2 of ramp instead of a full
            // 1.0.
            timer = 0.8f;
            speed = 0;
            topSpeed = 10;
            playerSpeed = 0.0f;
            bAllowMove = true;
            iScore = 0;
            // keyAmount must be back at 10 before the first bee tree hit, and bSpeedUp must be
            // true for the speed ramp in Update to run.
            keyAmount = 10;
            beeTreeHit = false;
            bSpaceDown = false;
            bSpeedUp = true;

            prevSpeed = 0;
            prevSpeedb = 0;

            scoreText = new Text();
            scoreText.LoadFont(
            Singleton<StateManager>.Instance.m_currentGame,
            "font.png", 2600, 1200, 4, 13);

            beeText = new Text(scoreText);
            sharkBagText = new Text(scoreText);

            // The last run's sound instances are released before new ones are made.
            if (sharkSoundInstance != null)
            {
                sharkSoundInstance.Dispose();
                screamSoundInstance.Dispose();
                beeTreeSoundInstance.Dispose();
            }

            // Each effect gets its own instance, so Play on one sound does not restart the others.
            sharkSound = Singleton<StateManager>.Instance.m_currentGame.Content.Load<SoundEffect>("inthebag");
            sharkSoundInstance = sharkSound.CreateInstance();

            screamSound = Singleton<StateManager>.Instance.m_currentGame.Content.Load<SoundEffect>("cagescream");
            screamSoundInstance = screamSound.CreateInstance();

            beeTreeSound = Singleton<StateManager>.Instance.m_currentGame.Content.Load<SoundEffect>("notthebees");
            beeTreeSoundInstance = beeTreeSound.CreateInstance();

            bSharkText = false;
            sharkTextLoc = new Vector2(0, 0);
            bBearSuit = false;

            // Any true value keeps the bear-suit branch in Update from copying speed into
            // prevSpeed during the boost phase.
            bGirlHit = true;

            fTime = 0;
        }
        public override void Update(float fTimeStep)
        {
            fTime += fTimeStep/60;

            // The current animation frame is pushed onto playerSprite before any movement, so this
            // frame's collisions use the freshly textured sprite.
            playerAnimation.Start();
            playerSprite.SetUV(playerAnimation.GetUV());

            if (bSpeedUp == true)
            {
                if (speed < topSpeed)
                {
                    // The ramp grows by 0.00005 × fTimeStep per frame. With a step of 60 that is
                    // 0.003, so the first increase comes after about 67 frames and later ones
                    // about every 334 frames.
                    timer += 0.00005f * fTimeStep;
                    if (timer >= 1.0f)
                    {
                        timer = 0.0f;
                        // The cast happens before the division, so the increase is a whole number:
                        // a step of 60 adds 1, a step of 120 adds 2, and any step below 60 adds
                        // nothing.
                        speed += (int)fTimeStep / 60;
                        if(!bBearSuit)
                        {
                            // The ramp result is stored only outside the bear suit, so the value
                            // restored afterwards does not include the suit's boost.
                            prevSpeedb=speed;
                        }
                    }
                }
            }

            // Animation rate tied to scroll speed. For example, with topSpeed 10 and speed 4 the
            // value is 8 / 1.8 ≈ 4.44, and it shrinks as speed nears the cap.
            playerAnimation.SetSpeed(((topSpeed + 2) - speed) / 1.8f);
            // Score grows by the current scroll speed every frame, so faster play scores faster.
            iScore += speed;
            playerSpeed = (0.09f * fTimeStep);

            // Input runs before collision. This means the down-movement block from bAllowMove uses
            // last frame's result, because CollisionCheck resets it only afterwards.
            KeyCheck();

            CollisionCheck(fTimeStep);

            MoveScene(fTimeStep);

            //bear suit
            girlSprite.Visibility = false;
            if (bBearSuit)
            {
                girlSprite.Visibility = true;
                bearTimer += fTimeStep/60;
                // The texture name check makes the swap happen once when the suit starts rather
                // than on every frame.
                if(playerSprite.GetTextureName() != "cageBearRun.png")
                {
                    playerSprite.SetTexture(playerBearSuit.GetTexture());
                }

                // Boost phase: for the first 80 units of bearTimer, speed rises by the integer
                // step each frame, and increasedAmount records how much was added.
                if(bearTimer <= 80)
                {
                    speed += (int)fTimeStep / 60;
                    increasedAmount += (int)fTimeStep / 60;
                    if (!bGirlHit)
                    {
                        prevSpeed = speed;
                    }
                }
                else
                {
                    if(speed > 2)
                    {
                        // Wind-down phase: the boost is removed one step per frame until
                        // increasedAmount is back to 0, and then the suit ends and the normal
                        // texture returns.
                        if (increasedAmount > 0)
                        {
                            speed -= (int)fTimeStep / 60;
                            increasedAmount -= (int)fTimeStep / 60;
                            prevSpeed = speed;
                        }
                        else
                        {
                            bBearSuit = false;
                            bearTimer = 0.0f;
                            playerSprite.SetTexture(playerSpriteNormal.GetTexture());

                            prevSpeed = speed;
                        }
                    }
                    else
                    {
                        // If speed has already fallen to 2 or less, the suit ends at once and any
                        // leftover boost is discarded.
                        increasedAmount = 0;
                        bBearSuit = false;
                        bearTimer = 0.0f;
                        playerSprite.SetTexture(playerSpriteNormal.GetTexture());
                        prevSpeed = speed;
                    }
                }
            }
            else
            {
                // Outside the suit, speed is snapped back every frame to the value the normal ramp
                // last reached.
                speed = prevSpeedb;
            }

            // The thresholds are checked in order, so above 100,000 the second one wins. topSpeed
            // is never lowered during a round; only Initialise resets it to 10.
            if (iScore > 50000)
            {
                topSpeed = 15;
            }
            if (iScore > 100000)
            {
                topSpeed = 20;
            }

            scoreText.ClearString();
            // The score string is cleared and rebuilt each frame so it always shows the current
            // total.
            scoreText.DrawString("Score " + System.Convert.ToString(iScore),0,50,50);

            if (bSharkText)
            {
                sharkBagText.ClearString();
                // The bonus text is drawn 50 pixels above its drifting anchor until CollisionCheck
                // clears bSharkText.
                sharkBagText.DrawString("+" + System.Convert.ToString(scoreAddAmount), (int)sharkTextLoc.X,(int)sharkTextLoc.Y-50,50);
            }
           
            playerAnimation.Animate(fTimeStep);

            //for bees
            if (bees.GetPos().X > 720)
            {
                bees.SetPos(-720, 0);
            }
            if (bees2.GetPos().X > 720)
            {
                bees2.SetPos(-720, 0);
            }
            bees.Translate(fTimeStep/60, 0);
            bees2.Translate(fTimeStep / 60, 0);
            // Moving both strips to the end of the sprite list each frame keeps them after the
            // player and trees, which MoveScene reinserts into the list every frame.
            Singleton<SpriteManager>.Instance.RemoveSprite(bees);
            Singleton<SpriteManager>.Instance.AppendSprite(bees);

            Singleton<SpriteManager>.Instance.RemoveSprite(bees2);
            Singleton<SpriteManager>.Instance.AppendSprite(bees2);


            // Game over comes once the player's vertical midpoint passes the top edge; with a
            // height of 120 that is when Y drops below −60.
            if (playerSprite.GetPos().Y + playerSprite.GetSize().Y / 2 < 0)
            {
                GoToState("GameOver");
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                // The score text is cleared before leaving so it does not remain after the state
                // changes.
                scoreText.ClearString();
                GoToState("Menu");
            }
        }
        /// <summary>
        /// Reads movement and escape input once per frame. Left is checked before right and up
        /// before down, so pressing both of a pair obeys only the first. The gamepad stick has a
        /// 0.2 dead zone.
        /// </summary>
        private void KeyCheck()
        {
            if (Keyboard.GetState().IsKeyDown(Keys.A) ||
                Keyboard.GetState().IsKeyDown(Keys.Left) ||
                (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X < -0.2f) ||
                (GamePad.GetState(PlayerIndex.One).DPad.Left == ButtonState.Pressed))
            {
                // Horizontal movement stops at the left edge (x 0) and at 720 minus the player
                // width on the right. The check is made before the step is applied.
                if (playerSprite.GetPos().X > 0)
                {
                    // With a connected pad and the stick past the dead zone, the step scales with
                    // stick deflection. The stick X is negative here, so playerSpeed × X moves
                    // left; otherwise the fixed −playerSpeed is used.
                    playerSprite.Translate(GamePad.GetState(PlayerIndex.One).IsConnected == true && GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X < -0.2f ? playerSpeed * (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X) : -playerSpeed, 0);
                }
            }
            else
            {
                if (Keyboard.GetState().IsKeyDown(Keys.D) ||
                    Keyboard.GetState().IsKeyDown(Keys.Right) ||
                    (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X > 0.2f) ||
                    (GamePad.GetState(PlayerIndex.One).DPad.Right == ButtonState.Pressed))
                {
                    if (playerSprite.GetPos().X < 720 - playerSprite.GetSize().X)
                    {
                        playerSprite.Translate(GamePad.GetState(PlayerIndex.One).IsConnected == true && GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X > 0.2f ? playerSpeed * (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X) : playerSpeed, 0);
                    }
                }
            }

            if (Keyboard.GetState().IsKeyDown(Keys.W) ||
                Keyboard.GetState().IsKeyDown(Keys.Up) ||
                (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y > 0.2f) ||
                (GamePad.GetState(PlayerIndex.One).DPad.Up == ButtonState.Pressed))
            {
                // Upward movement has no bound, because leaving through the top is what ends the
                // round in Update. Stick Y is positive for up, so it is negated to move up the
                // screen.
                playerSprite.Translate(0, GamePad.GetState(PlayerIndex.One).IsConnected == true && GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y > 0.2f ? -playerSpeed * (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y) : -playerSpeed);
            }
            else
            {
                if (Keyboard.GetState().IsKeyDown(Keys.S) ||
                    Keyboard.GetState().IsKeyDown(Keys.Down) ||
                    (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y < -0.2f) ||
                    (GamePad.GetState(PlayerIndex.One).DPad.Down == ButtonState.Pressed))
                {
                    // Down is refused while blocked by a tree or stuck at the bee tree, and it
                    // moves at half speed, stopping at y 720 minus the player height.
                    if (bAllowMove == true && beeTreeHit == false)
                    {
                        if (playerSprite.GetPos().Y < 720 - playerSprite.GetSize().Y)
                        {
                            playerSprite.Translate(0, GamePad.GetState(PlayerIndex.One).IsConnected == true && GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y < -0.2f ? -playerSpeed * (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y) / 2 : playerSpeed / 2);
                        }
                    }
                }
            }
            // Escape sequence: the remaining count is shown above the player, and each completed
            // press-and-release of Space or pad A lowers it by one.
            if (beeTreeHit)
            {
                beeText.ClearString();
                beeText.DrawString(System.Convert.ToString(keyAmount), (int)playerSprite.GetPos().X, (int)(playerSprite.GetPos().Y) - 40, 40);

                if (bSpaceDown)
                {
                    // A release counts only once both Space and A are up, so holding one while
                    // tapping the other does not add extra counts.
                    if (Keyboard.GetState().IsKeyUp(Keys.Space) && GamePad.GetState(PlayerIndex.One).IsButtonUp(Buttons.A))
                    {
                        bSpaceDown = false;
                        keyAmount--;
                    }
                }
                else
                {
                    if (Keyboard.GetState().IsKeyDown(Keys.Space) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A))
                    {
                        bSpaceDown = true;
                    }
                }
                // After ten releases the counter and latch are reset for the next hit, and the
                // bee-tree hold is lifted.
                if (keyAmount == 0)
                {
                    beeText.ClearString();
                    keyAmount = 10;
                    bSpaceDown = false;
                    beeTreeHit = false;
                }
            }
        }
        /// <summary>
        /// Handles tree blocking, pickup collection, the girl bonus, respawning of pickups that
        /// scrolled off, and expiry of the bonus text. bAllowMove starts true and stays true only
        /// if no tree overlaps.
        /// </summary>
        private void CollisionCheck(float fTimeStep)
        {
            bAllowMove = true;
            // While the bear suit is active, trees are skipped completely, so the player passes
            // through them and cannot trigger the bee tree.
            if (!this.bBearSuit)
            {
                foreach (Sprite item in trees1)
                {
                    // Cheap prefilter: only trees whose top-left corner is within 150 pixels of
                    // the player's corner on both axes get the exact test.
                    if (item.GetPos().Y > playerSprite.GetPos().Y - 150 && item.GetPos().Y < playerSprite.GetPos().Y + 150)
                    {
                        if (item.GetPos().X > playerSprite.GetPos().X - 150 && item.GetPos().X < playerSprite.GetPos().X + 150)
                        {
                            // The player counts as touching only when its bottom edge lies within
                            // the last 20 pixels above the tree's bottom, which represents the
                            // trunk base rather than the whole image.
                            if (playerSprite.GetPos().Y + playerSprite.GetSize().Y > item.GetPos().Y + item.GetSize().Y - 20 && playerSprite.GetPos().Y + playerSprite.GetSize().Y < item.GetPos().Y + item.GetSize().Y)
                            {
                                // Horizontal overlap is tested by either the player's right edge
                                // or its left edge falling inside the tree, inset 20 pixels on
                                // each side.
                                if (playerSprite.GetPos().X + playerSprite.GetSize().X > item.GetPos().X + 20 && playerSprite.GetPos().X + playerSprite.GetSize().X < item.GetPos().X + item.GetSize().X - 20)
                                {
                                    // The source rectangle identifies the index-4 tree. Hitting it
                                    // starts the escape sequence, pushes the player 10 pixels down
                                    // and plays the sound, and any tree blocks movement.
                                    if (item.GetUV() == new Rectangle(0, 0, 133, 133))
                                    {
                                        beeTreeSoundInstance.Volume = 0.7f;
                                        beeTreeHit = true;
                                        keyAmount = 10;
                                        playerSprite.Translate(0, 10);
                                        beeTreeSoundInstance.Play();
                                    }
                                    bAllowMove = false;
                                }
                                else if (playerSprite.GetPos().X > item.GetPos().X + 20 && playerSprite.GetPos().X < item.GetPos().X + item.GetSize().X - 20)
                                {
                                    if (item.GetUV() == new Rectangle(0, 0, 133, 133))
                                    {
                                        beeTreeSoundInstance.Volume = 0.7f;
                                        beeTreeHit = true;
                                        keyAmount = 10;
                                        playerSprite.Translate(0, 10);
                                        beeTreeSoundInstance.Play();
                                    }
                                    bAllowMove = false;
                                }
                            }
                        }
                    }
                }
                // Same test as for trees1, repeated for the second row so either row can block the
                // player.
                foreach (Sprite item in trees2)
                {
                    if (item.GetPos().Y > playerSprite.GetPos().Y - 150 && item.GetPos().Y < playerSprite.GetPos().Y + 150)
                    {
                        if (item.GetPos().X > playerSprite.GetPos().X - 150 && item.GetPos().X < playerSprite.GetPos().X + 150)
                        {
                            if (playerSprite.GetPos().Y + playerSprite.GetSize().Y > item.GetPos().Y + item.GetSize().Y - 20 && playerSprite.GetPos().Y + playerSprite.GetSize().Y < item.GetPos().Y + item.GetSize().Y)
                            {
                                if (playerSprite.GetPos().X + playerSprite.GetSize().X > item.GetPos().X + 20 && playerSprite.GetPos().X + playerSprite.GetSize().X < item.GetPos().X + item.GetSize().X - 20)
                                {
                                    if (item.GetUV() == new Rectangle(0, 0, 133, 133))
                                    {
                                        beeTreeSoundInstance.Volume = 0.7f;
                                        beeTreeHit = true;
                                        keyAmount = 10;
                                        playerSprite.Translate(0, 10);
                                        beeTreeSoundInstance.Play();
                                    }
                                    bAllowMove = false;
                                }
                                else if (playerSprite.GetPos().X > item.GetPos().X + 20 && playerSprite.GetPos().X < item.GetPos().X + item.GetSize().X - 20)
                                {
                                    if (item.GetUV() == new Rectangle(0, 0, 133, 133))
                                    {
                                        beeTreeSoundInstance.Volume = 0.7f;
                                        beeTreeHit = true;
                                        keyAmount = 10;
                                        playerSprite.Translate(0, 10);
                                        beeTreeSoundInstance.Play();
                                    }
                                    bAllowMove = false;
                                }
                            }
                        }
                    }
                }
            }

            Random r = new Random();
            Random r2 = new Random();

            // Pickups use the same 150-pixel prefilter. The exact test then asks whether either of
            // the player's vertical edges and either of its horizontal edges lies strictly inside
            // the pickup.
            if (sharkBg.GetPos().Y > playerSprite.GetPos().Y - 150 && sharkBg.GetPos().Y < playerSprite.GetPos().Y + 150)
            {
                if (sharkBg.GetPos().X > playerSprite.GetPos().X - 150 && sharkBg.GetPos().X < playerSprite.GetPos().X + 150)
                {
                    if ((playerSprite.GetPos().Y + playerSprite.GetSize().Y < sharkBg.GetPos().Y + sharkBg.GetSize().Y &&
                        playerSprite.GetPos().Y + playerSprite.GetSize().Y > sharkBg.GetPos().Y)
                        ||
                        (playerSprite.GetPos().Y < sharkBg.GetPos().Y + sharkBg.GetSize().Y &&
                        playerSprite.GetPos().Y > sharkBg.GetPos().Y))
                    {
                        if ((playerSprite.GetPos().X + playerSprite.GetSize().X < sharkBg.GetPos().X + sharkBg.GetSize().X &&
                        playerSprite.GetPos().X + playerSprite.GetSize().X > sharkBg.GetPos().X)
                        ||
                        (playerSprite.GetPos().X < sharkBg.GetPos().X + sharkBg.GetSize().X &&
                        playerSprite.GetPos().X > sharkBg.GetPos().X))
                        {
                            // The bonus text anchors where the bag was, and the bag moves to
                            // 2000–4999 below the top. The score grows by a tenth: 34,000 becomes
                            // 37,400.
                            sharkTextLoc = sharkBg.GetPos();
                            sharkBg.SetPos(
                                r.Next(0, (int)(720 - sharkBg.GetSize().X)),
                                r2.Next(2000, 5000));
                            bSharkText = true;
                            scoreAddAmount = iScore / 10;
                            iScore += scoreAddAmount;
                            sharkSoundInstance.Play();
                        }
                    }
                }
            }

            if (bearSuit.GetPos().Y > playerSprite.GetPos().Y - 150 && bearSuit.GetPos().Y < playerSprite.GetPos().Y + 150)
            {
                if (bearSuit.GetPos().X > playerSprite.GetPos().X - 150 && bearSuit.GetPos().X < playerSprite.GetPos().X + 150)
                {
                    if ((playerSprite.GetPos().Y + playerSprite.GetSize().Y < bearSuit.GetPos().Y + bearSuit.GetSize().Y &&
                        playerSprite.GetPos().Y + playerSprite.GetSize().Y > bearSuit.GetPos().Y)
                        ||
                        (playerSprite.GetPos().Y < bearSuit.GetPos().Y + bearSuit.GetSize().Y &&
                        playerSprite.GetPos().Y > bearSuit.GetPos().Y))
                    {
                        if ((playerSprite.GetPos().X + playerSprite.GetSize().X < bearSuit.GetPos().X + bearSuit.GetSize().X &&
                        playerSprite.GetPos().X + playerSprite.GetSize().X > bearSuit.GetPos().X)
                        ||
                        (playerSprite.GetPos().X < bearSuit.GetPos().X + bearSuit.GetSize().X &&
                        playerSprite.GetPos().X > bearSuit.GetPos().X))
                        {
                            // Collecting the suit sends it 4000–7999 down so it reappears much
                            // later, and starts the suit state that Update and MoveScene react to.
                            bearSuit.SetPos(
                                    r.Next(0, (int)(720 - bearSuit.GetSize().X)),
                                    r2.Next(4000, 8000));
                            bBearSuit = true;
                            screamSoundInstance.Play();
                        }
                    }
                }
            }

            // The girl can only be collected while the suit is on; the prefilter here is tighter,
            // at 100 pixels.
            if (bBearSuit)
            {
                if (girlSprite.GetPos().Y > playerSprite.GetPos().Y - 100 && girlSprite.GetPos().Y < playerSprite.GetPos().Y + 100)
                {
                    if (girlSprite.GetPos().X > playerSprite.GetPos().X - 100 && girlSprite.GetPos().X < playerSprite.GetPos().X + 100)
                    {
                        if ((playerSprite.GetPos().Y + playerSprite.GetSize().Y < girlSprite.GetPos().Y + girlSprite.GetSize().Y &&
                            playerSprite.GetPos().Y + playerSprite.GetSize().Y > girlSprite.GetPos().Y)
                            ||
                            (playerSprite.GetPos().Y < girlSprite.GetPos().Y + girlSprite.GetSize().Y &&
                            playerSprite.GetPos().Y > girlSprite.GetPos().Y))
                        {
                            if ((playerSprite.GetPos().X + playerSprite.GetSize().X < girlSprite.GetPos().X + girlSprite.GetSize().X &&
                            playerSprite.GetPos().X + playerSprite.GetSize().X > girlSprite.GetPos().X)
                            ||
                            (playerSprite.GetPos().X < girlSprite.GetPos().X + girlSprite.GetSize().X &&
                            playerSprite.GetPos().X > girlSprite.GetPos().X))
                            {
                                // Collecting the girl adds a flat 5000, reuses the bonus text,
                                // sends her back below the screen hidden, and ends the suit at
                                // once without the wind-down phase.
                                sharkTextLoc = girlSprite.GetPos();
                                bSharkText = true;
                                scoreAddAmount = 5000;
                                iScore += 5000;
                                girlSprite.SetPos(
                                        r.Next(0, (int)(720 - girlSprite.GetSize().X)),
                                        r2.Next(1400, 2500));
                                girlSprite.Visibility = false;
                                bBearSuit = false;
                                bearTimer = 0.0f;
                                playerSprite.SetTexture(playerSpriteNormal.GetTexture());
                            }
                        }
                    }
                }
            }

            // Pickups that scroll fully past the top are respawned below the screen at random
            // positions.
            if (sharkBg.GetPos().Y + sharkBg.GetSize().Y < 0)
            {
                sharkBg.SetPos(
                                r.Next(0, (int)(720 - sharkBg.GetSize().X)),
                                r2.Next(2000, 5000));
            }

            if (girlSprite.GetPos().Y + girlSprite.GetSize().Y < 0)
            {
                // While the suit is on the girl is left where she is, even off the top; she is
                // respawned only once the suit has ended.
                if (!bBearSuit)
                girlSprite.SetPos(
                        r.Next(0, (int)(720 - girlSprite.GetSize().X)),
                        r2.Next(1400, 2500));
            }

            if (bearSuit.GetPos().Y + bearSuit.GetSize().Y < 0)
            {
                bearSuit.SetPos(
                                r.Next(0, (int)(720 - bearSuit.GetSize().X)),
                                r2.Next(4000, 8000));
            }

            if (bSharkText)
            {
                // The bonus text stops showing once its anchor drifts above −50 or below the
                // window height.
                if (sharkTextLoc.Y > screenSize.Y || sharkTextLoc.Y < -50)
                {
                    bSharkText = false;
                }
            }
        }
        /// <summary>
        /// Scrolls every scenery sprite up by speed × fTimeStep/60, layers the player among the
        /// trees through the sprite list, and wraps the backgrounds and tree rows.
        /// </summary>
        private void MoveScene(float fTimeStep)
        {

            BG1.Translate(0, -speed * (fTimeStep / 60));
            BG2.Translate(0, -speed * (fTimeStep / 60));

            sharkBg.Translate(0, -speed * (fTimeStep / 60));
            bearSuit.Translate(0, -speed * (fTimeStep / 60));
            // The text anchor rises at a fixed 4 × fTimeStep/60 per frame, whatever the scroll
            // speed.
            sharkTextLoc.Y += -(fTimeStep / 60) * 4;
            if (bBearSuit)
                girlSprite.Translate(0, -speed * (fTimeStep / 60));

            // A blocked player is carried upward with the trees at scroll speed, pushing them
            // toward the top edge that ends the round.
            if (!bAllowMove)
            playerSprite.Translate(0, -speed * (fTimeStep / 60));

            if (beeTreeHit)
            {
                // At the bee tree the player also drifts up a fixed 2 pixels per frame until the
                // escape count reaches zero.
                playerSprite.Translate(0, -2);
            }
            // The player is first placed right after BG2, then moved after each tree it stands in
            // front of, so its place among the trees in the list is rebuilt every frame.
            Singleton<SpriteManager>.Instance.RemoveSprite(playerSprite);
            Singleton<SpriteManager>.Instance.InsertSprite(playerSprite, Singleton<SpriteManager>.Instance.GetSprites().IndexOf(BG2) + 1);

            foreach (Sprite item in trees1)
            {
                item.Translate(0, -speed * (fTimeStep / 60));
                // The player goes after a tree when its bottom edge is lower on screen than the
                // tree's bottom and its top is within 100 pixels below the tree's top.
                if (playerSprite.GetPos().Y + playerSprite.GetSize().Y > item.GetPos().Y + item.GetSize().Y && playerSprite.GetPos().Y < item.GetPos().Y + 100)
                {
                    Singleton<SpriteManager>.Instance.RemoveSprite(playerSprite);
                    Singleton<SpriteManager>.Instance.InsertSprite(playerSprite, Singleton<SpriteManager>.Instance.GetSprites().IndexOf(item) + 1);
                }
            }
            foreach (Sprite item in trees2)
            {
                item.Translate(0, -speed * (fTimeStep / 60));
                if (playerSprite.GetPos().Y + playerSprite.GetSize().Y > item.GetPos().Y + item.GetSize().Y && playerSprite.GetPos().Y < item.GetPos().Y + 100)
                {
                    Singleton<SpriteManager>.Instance.RemoveSprite(playerSprite);
                    Singleton<SpriteManager>.Instance.InsertSprite(playerSprite, Singleton<SpriteManager>.Instance.GetSprites().IndexOf(item) + 1);
                }
            }

            // Background wrap: once a half has scrolled to −751 or higher, it is placed 750 below
            // the other half. For example, if BG2 is at −1, BG1 moves to 749.
            if (BG1.GetPos().Y <= -751)
            {
                BG1.SetPos(0, (int)BG2.GetPos().Y + 750);
            }
            // A row is recycled only after its last tree, index 5, has fully left the top. All six
            // are then spread again from y 720 with a fresh spacing of 50–139; for example, 100
            // gives 720, 820, …, 1220.
            if (trees1[trees1.Count-1].GetPos().Y + trees1[trees1.Count-1].GetSize().Y < 0)
            {
                Random r = new Random();
                Random r2 = new Random();
                int iYAmount = r2.Next(50, 140);
                for (int i = 0; i < 6; i++)
                {
                    int randX = r.Next(-20, 700);
                    trees1[i].SetPos(randX, 720 + i * iYAmount);
                }
            }
            // The second row now uses the short 50–139 spacing as well, so its long initial spread
            // only applies to the first pass.
            if (trees2[trees2.Count - 1].GetPos().Y + trees2[trees2.Count - 1].GetSize().Y < 0)
            {
                Random r = new Random();
                Random r2 = new Random();
                int iYAmount = r2.Next(50, 140);
                for (int i = 0; i < 6; i++)
                {
                    int randX = r.Next(-20, 700);
                    trees2[i].SetPos(randX, 720 + i * iYAmount);
                }
            }
            if (BG2.GetPos().Y <= -751)
            {
                BG2.SetPos(0, (int)BG1.GetPos().Y + 750);
            }
        }
        /// <summary>
        /// Records the target first because ExitState reads StateToGo to decide what to do.
        /// </summary>
        public override void GoToState(string a_state)
        {
            StateToGo = a_state;

            ExitState();
        }
        /// <summary>
        /// For GameOver, the score is sent and the sprites are left in place. Any other target
        /// clears all sprites. In both cases this state is popped before the target is entered.
        /// </summary>
        public override void ExitState()
        {
            if (StateToGo == "GameOver")
            {
                // A score is submitted only when a username is set; the signature is computed over
                // the full query string before it is appended.
                if (GameJoltAPI.Settings.Username != "")
                {
                    string u = GameJoltAPI.Settings.APIURL + "scores/add/";
                    u += "?game_id=" + GameJoltAPI.Settings.GameID;
                    u += "&score=" + System.Convert.ToString(iScore) + " points";
                    u += "&sort=" + System.Convert.ToString(iScore);
                    u += "&username=" + GameJoltAPI.Settings.Username;
                    u += "&user_token=" + GameJoltAPI.Settings.Token;

                    string url = u + "&signature=" + GameJoltAPI.Settings.Signiture(u);

                    GameJoltAPI.NetworkAccess.StartConnection();
                    System.Net.HttpWebRequest myRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                    myRequest.Method = "GET";
                    // The request runs asynchronously, so the state change below proceeds without
                    // waiting for the reply.
                    myRequest.BeginGetResponse(new AsyncCallback(EndScoreResult), myRequest);
                }
            }
            else
            {
                Singleton<SpriteManager>.Instance.ClearSprites();
            }
            Singleton<StateManager>.Instance.PopState();
            Singleton<StateManager>.Instance.EnterState(StateToGo);
        }
        /// <summary>
        /// Completion callback for the score request. It closes the connection marker, reads and
        /// discards the response body, and reports the outcome on the console.
        /// </summary>
        static void EndScoreResult(IAsyncResult result)
        {
            System.Console.WriteLine("Sending!");
            GameJoltAPI.NetworkAccess.FinishConnection();
            if (result.IsCompleted)
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)result.AsyncState;
                try
                {
                    // EndGetResponse throws on network or HTTP errors, so any failure falls to the
                    // catch and is reported as a failed send.
                    using (System.Net.WebResponse webResponse = request.EndGetResponse(result))
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(webResponse.GetResponseStream()))
                        reader.ReadToEnd();
                    System.Console.WriteLine("Send success!");
                }
                catch 
                {
                    System.Console.WriteLine("Send fail!");

                    System.Console.WriteLine("No internet access!");
                }
            }
            else
            {
                System.Console.WriteLine("Send fail!");
            }

        }
    }
}
