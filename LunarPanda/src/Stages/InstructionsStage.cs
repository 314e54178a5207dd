/*
 * Shows an instructions screen: a full-screen image with one wobbling "i'm ready..." menu entry
 * near the bottom right, and accepting that entry moves the game to the level intro stage.
 * Initialize must run before LoadContent and Draw, since both read the stored graphics settings
 * for sizes and placement. Each Update drives the menu and then checks whether its entry was
 * accepted.
 */
using GameLibrary;
using GameLibrary.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Stages
{
    public class InstructionsStage : IGameStage
    {
        private readonly TheGame m_theGame;
        private Texture2D m_screen;
        private Menu m_menu;
        private GraphicsDeviceManager m_graphics;

        public InstructionsStage(TheGame theGame)
        {
            m_theGame = theGame;
        }
        
        public void Initialize(GraphicsDeviceManager graphics)
        {
            // Kept so LoadContent and Draw can read the preferred back buffer size; LoadContent
            // would throw a NullReferenceException if it ran before Initialize.
            m_graphics = graphics;
        }

        public void LoadContent()
        {
            ResourceManager content = TheGame.Instance.ResourceManager;
            m_screen = content.Load<Texture2D>("Instructions/Instructions");
            var font = content.Load<SpriteFont>("Fonts/Retro41");
            // Left and right step through the menu, which has only one entry.
            m_menu = new Menu(previousInputDetector: new LeftInputDetector(), nextInputDetector: new RightInputDetector(), menuSelectSound: TheGame.Instance.Audio.Request("menuselect"));
            int initialY = m_graphics.PreferredBackBufferHeight - 32;
            int x = m_graphics.PreferredBackBufferWidth;
            // Placed one seventh of the screen width in from the right edge, 32 pixels above the
            // bottom.
            m_menu.Add(new WobblingFocusableText(font, "i'm ready...", x - m_graphics.PreferredBackBufferWidth / 7, initialY), true);
        }

        public void Update(GameTime gameTime)
        {
            if (JustStarted)
            {
                JustStarted = false;
                // Focus is reset each entry so the single button is always the one highlighted.
                m_menu.SelectedIndex = 0;
            }
            m_menu.Update(gameTime);

            // Checked after m_menu.Update, so an accept registered this frame switches stage in
            // the same update.
            if (m_menu.GetAcceptedIndex() == 0)
                m_theGame.GameStage = GameStage.LevelIntro;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Stretched to fill the whole back buffer, whatever the texture's own size.
            spriteBatch.Draw(
                m_screen,
                new Rectangle(0, 0, m_graphics.PreferredBackBufferWidth, m_graphics.PreferredBackBufferHeight),
                Color.White);
            m_menu.Draw(spriteBatch);
        }

        public bool JustStarted { private get; set; }
        public void OnEnter()
        {
        }

        public void OnExit()
        {
        }
    }
}
