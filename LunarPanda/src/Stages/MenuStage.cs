/*
 * Shows the title screen: a background strip, moons, a pulsing panda, title text, a "Deluxe"
 * stamp, and a two-item menu where item 0 starts the game and item 1 exits. Starting resets the
 * stats and goes to the instructions on the first visit, and to the level intro after that. If
 * nothing is chosen, a credits countdown switches to the credits screen; moving the selection or
 * pressing a key restarts it. The static first-visit flag drives the stamp animation and stays set
 * until the first OnExit.
 */
using GameLibrary;
using GameLibrary.UI;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LunarPanda.Objects;

namespace LunarPanda.Stages
{
    public class MenuStage : IGameStage
    {
        /// <summary>
        /// Idle time before the credits screen starts, in the units CountdownTimer takes.
        /// </summary>
        private const int AutoCreditsMs = 20000;
        private readonly IGame m_theGame;
        private Texture2D m_background;
        private Sprite m_titleSprite;
        private Sprite m_pandaSprite;
        private readonly GameStats m_gameStats;
        private GraphicsDeviceManager m_graphics;
        private ISound m_titleMusic;
        private Menu m_menu;
        private Sprite m_deluxeSprite;
        private CountdownTimer m_stampTimer;
        private SoundEffect m_stampSound;
        private readonly List<Sprite> m_moons = new List<Sprite>(8);
        private QuitInputDetector m_quitInputDetector;
        /// <summary>
        /// Set by the quit detector's event and cleared on every Update.
        /// </summary>
        private bool m_isQuitInteraction;
        private CountdownTimer m_creditsTimer;
        private WobblingFocusableText m_startGameText;

        public MenuStage(IGame theGame, GameStats gameStats)
        {
            m_theGame = theGame;
            m_gameStats = gameStats;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            m_graphics = graphics;
            m_quitInputDetector = QuitInputDetector.Instance();
            m_quitInputDetector.Triggered += () => m_isQuitInteraction = true;

        }

        public void LoadContent()
        {
            var resource = TheGame.Instance.ResourceManager;
            m_background = resource.Load<Texture2D>("background");

            m_stampSound = resource.Load<SoundEffect>("Title/Stamp");

            // PiOver2/5 tilts the stamp by 18 degrees.
            m_deluxeSprite = new Sprite(resource.Load<Texture2D>("Title/Deluxe"), 0)
                                {
                                    Position = new Vector2(1100f, 500f), 
                                    Radians = MathHelper.PiOver2/5
                                };
            m_deluxeSprite.CenterOrigin();

            var moon2 = resource.Load<Texture2D>("Moons/moon2");

            m_moons.Add(CreateMoonSprite(resource.Load<Texture2D>("Moons/moon3"), 1.5f, new Vector2(1100f, -40)));
            m_moons.Add(CreateMoonSprite(moon2, 0.3f, new Vector2(1150f, 340f)));
            m_moons.Add(CreateMoonSprite(moon2, 0.5f, new Vector2(360f, 180f)));
            m_moons.Add(CreateMoonSprite(resource.Load<Texture2D>("Moons/moon1"), 0.3f, new Vector2(75f, 440f)));
            m_moons.Add(CreateMoonSprite(resource.Load<Texture2D>("Moons/moon4"), 1.10f, new Vector2(860f, 440f)));
            m_moons.Add(CreateMoonSprite(resource.Load<Texture2D>("Moons/moon5"), 0.25f, new Vector2(1000f, 260f)));

            // A tilt of 0.34906584 radians is 20 degrees.
            m_pandaSprite = new Sprite(resource.Load<Texture2D>("Title/TitlePanda"), 0)
                                {
                                    Easing = new SpritePulseEasing(5000, 0.02f), 
                                    Radians = 0.34906584f,
                                    Position = new Vector2(m_graphics.PreferredBackBufferWidth/2f, 250)
                                };

            m_pandaSprite.CenterOrigin();

            m_titleSprite = new Sprite(resource.Load<Texture2D>("Title/TitleText"), 0)
                                {
                                Position = new Vector2(m_graphics.PreferredBackBufferWidth/2f, 580)
                                };

            m_titleSprite.CenterOrigin();

            m_titleMusic = m_theGame.Audio.Request("titlemusic");

            var font = resource.Load<SpriteFont>("Fonts/Retro41");

            m_menu = new Menu(new LeftInputDetector(), new RightInputDetector(), TheGame.Instance.Audio.Request("menuselect"));
            // Changing the selection drops the credits timer, so the idle countdown starts over.
            m_menu.SelectionChanging += OnMenuSelectionChanging;

            var menuY = m_graphics.PreferredBackBufferHeight-28;

            var menuCenterX = m_graphics.PreferredBackBufferWidth/2;

            // Its text is replaced on every Update according to trial mode. The two items sit an
            // eighth of the width either side of center and 28 above the bottom; at width 1280
            // that puts them at x 480 and x 800.
            m_startGameText = new WobblingFocusableText(font, "TEXT", menuCenterX - m_graphics.PreferredBackBufferWidth/8 , menuY);
            m_menu.Add(m_startGameText);

            m_menu.Add(new WobblingFocusableText(font, "Exit", menuCenterX + m_graphics.PreferredBackBufferWidth / 8, menuY), resetSelection: true);
        }

        void OnMenuSelectionChanging(object sender, System.EventArgs eventArgs)
        {
            if (m_creditsTimer != null && m_creditsTimer.Started)
            {
                // The next Update creates a new timer and starts it.
                m_creditsTimer = null;
            }
        }

        private static Sprite CreateMoonSprite(Texture2D texture2D, float scale, Vector2 position)
        {
            var s = new Sprite(texture2D, 0){Scale = scale};
            s.CenterOrigin();
            s.Position = position;
            return s;
        }

        public void Update(GameTime gameTime)
        {
            if (JustStarted)
            {
                m_stampTimer.Start(gameTime);
            }
            // Created lazily after OnEnter or a selection change has cleared it.
            if (m_creditsTimer == null) m_creditsTimer =  new CountdownTimer(AutoCreditsMs);

            m_startGameText.Text = TheGame.IsTrialMode ? "Try Game" : "Start";

            // Any held keyboard key restarts the countdown. Only the keyboard is checked here.
            if (!m_creditsTimer.Started || Keyboard.GetState().GetPressedKeys().Length > 0)
            {
                m_creditsTimer.Start(gameTime);
            }

            m_quitInputDetector.Update();

            // A quit input moves the selection to Exit, except on the stage's first frame.
            if (m_isQuitInteraction && !JustStarted)
            {
                m_menu.SelectedIndex = 1;
            }
            m_isQuitInteraction = false;
            var acceptedIndex = m_menu.GetAcceptedIndex();

            switch (acceptedIndex)
            {
                case 0:
                    m_gameStats.Reset();
                    // Only the very first start after launch shows the instructions.
                    m_theGame.GameStage = s_veryFirstCall ? GameStage.Instructions : GameStage.LevelIntro;

                    GamePads.SetFocusedPlayerFromPreviousButtonPress();
                    break;
                case 1:
                    m_theGame.TakeScreenShot(this);
                    m_theGame.GameStage = GameStage.Exit;
                    break;
                default:
                    // JustStarted is cleared only here, so it stays true on any frame where an
                    // item is accepted.
                    JustStarted = false;
                    m_menu.Update(gameTime);
                    // On the first visit the stamp shrinks from 12x as its timer runs:
                    // completeness 0 gives 12, 0.5 gives 6, and 0.95 gives 0.6, which is held at
                    // 0.8. Later visits draw it at 0.8.
                    m_deluxeSprite.Scale = (float)(s_veryFirstCall ? System.Math.Max((1d - m_stampTimer.Completeness(gameTime)) * 12d, 0.8) : 0.8);
                    // Checked just short of 1 so a fully completed countdown is not missed.
                    if (m_creditsTimer != null && m_creditsTimer.Completeness(gameTime)>=.999f)
                    {
                        m_theGame.GameStage = GameStage.Credits;
                        
                    }
                    break;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Draws a horizontal band of the background texture starting 600 down, as tall as the
            // back buffer.
            spriteBatch.Draw(m_background, Vector2.Zero, new Rectangle(0, 600, m_background.Width, m_graphics.PreferredBackBufferHeight), Color.White);
            
            m_moons.ForEach(o => spriteBatch.Draw(o, Color.White));

            spriteBatch.Draw(m_pandaSprite, Color.White);
            spriteBatch.Draw(m_titleSprite, Color.White);
            m_menu.Draw(spriteBatch);
            // Drawn last, so the stamp sits over the menu and title.
            spriteBatch.Draw(m_deluxeSprite, Color.White);

        }

        /// <summary>
        /// Set from outside and read only inside this class.
        /// </summary>
        public bool JustStarted { private get; set; }

        public void OnEnter()
        {
            GamePads.SetFocusedPlayer(null);
            System.GC.Collect();
            m_menu.ResetSelection();
            m_isQuitInteraction = false;

            // The stamp sound plays when this timer completes.
            m_stampTimer = new CountdownTimer(1000);
            m_stampTimer.Complete += (sender, args) => m_stampSound.Play();

            m_creditsTimer = null;

            m_titleMusic.Play();
        }

        public void OnExit()
        {
            m_stampTimer = null;
            m_creditsTimer = null;
            // After the menu is left once, later visits skip the stamp animation and the
            // instructions.
            s_veryFirstCall = false;
        }

        /// <summary>
        /// Static, so every MenuStage instance shares it.
        /// </summary>
        private static bool s_veryFirstCall=true;
    }
}
