using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bee_Runner_3000
{
    /// <summary>
    /// The 720x720 window. It registers the states, starts on the menu, hands each update to the
    /// current state and draws the sprite list.
    /// </summary>
    class Game1 : Game
    {
        GraphicsDeviceManager m_graphics;
        SpriteBatch m_spriteBatch;

        public Game1()
        {
            m_graphics = new GraphicsDeviceManager(this);
            m_graphics.PreferredBackBufferWidth = 720;
            m_graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            // The game's Game Jolt id and key. Requests go to GameJoltAPI.Settings.APIURL.
            GameJoltAPI.Settings.GameID = "31337";
            GameJoltAPI.Settings.GameKey = "standin-game-key";
        }
        protected override void LoadContent()
        {
            m_spriteBatch = new SpriteBatch(GraphicsDevice);
            Singleton<StateManager>.Instance.m_currentGame = this;

            Singleton<StateManager>.Instance.AddState(new MessageState("Menu", "Press Enter to start", "Play"));
            Singleton<StateManager>.Instance.AddState(new PlayState());
            Singleton<StateManager>.Instance.AddState(new MessageState("GameOver", "Game Over", "Menu"));
            // The play state made its sprites when it was registered; the menu starts without them.
            Singleton<SpriteManager>.Instance.ClearSprites();
            Singleton<StateManager>.Instance.EnterState("Menu");
        }
        protected override void Update(GameTime gameTime)
        {
            Singleton<StateManager>.Instance.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 3600);
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            m_spriteBatch.Begin();
            foreach (Sprite sprite in Singleton<SpriteManager>.Instance.GetSprites())
            {
                if (sprite.Visibility)
                {
                    m_spriteBatch.Draw(sprite.GetTexture(),
                        new Rectangle((int)sprite.GetPos().X, (int)sprite.GetPos().Y, (int)sprite.GetSize().X, (int)sprite.GetSize().Y),
                        sprite.GetUV(), Color.White);
                }
            }
            m_spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
