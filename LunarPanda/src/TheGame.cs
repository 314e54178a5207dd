/*
 * Hosts the game as a single XNA Game object that owns every stage and switches between them. The
 * GameStage setter is the only place m_gameStage changes: it exits the old stage, stops all audio,
 * enters the new stage and flags it as just started. Update runs the current stage and runs again
 * whenever that stage switched during its own update, so a new stage gets its first update in the
 * same frame. Draw renders the stage plus a CRT overlay into an off-screen buffer, then copies it
 * to the screen, shrunk to 90% on displays under 720 pixels tall.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GameLibrary;
using LunarPanda.Objects;
using LunarPanda.Stages;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using MyDataTypes;


namespace LunarPanda
{
    public class TheGame : Game, IGame
    {
        /// <summary>
        /// Created in LoadContent before the stages' LoadContent runs, so stages can read it
        /// through Instance.
        /// </summary>
        public ResourceManager ResourceManager { get; private set; }

        SpriteBatch m_spriteBatch;

        Dictionary<GameStage, IGameStage> GameStages { get; set; }
        GameStage m_gameStage;
        readonly GraphicsDeviceManager m_graphics;
        readonly GameStats m_gameStats;
        /// <summary>
        /// Filled lazily by Instance; the constructor is private, so this holds the only game
        /// object.
        /// </summary>
        static TheGame s_instance;

        readonly Rectangle m_narrowScreenRenderRect;
        RenderTarget2D m_screenBuffer;
        Texture2D m_crt;

        TheGame()
        {
            m_graphics = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = 1280,
                PreferredBackBufferHeight = 720,
                IsFullScreen = true
            };
            m_graphics.ApplyChanges();

            // Centers a rectangle at 90% of the back buffer. For 1280x720 this gives 1152x648 at
            // offset (64, 36).
            m_narrowScreenRenderRect = new Rectangle((m_graphics.PreferredBackBufferWidth - (int) (m_graphics.PreferredBackBufferWidth*0.9f))/2,
                                                     (m_graphics.PreferredBackBufferHeight - (int) (m_graphics.PreferredBackBufferHeight*0.9f))/2,
                                                     (int) (m_graphics.PreferredBackBufferWidth*0.9f),
                                                     (int) (m_graphics.PreferredBackBufferHeight*0.9f));

            // Displays shorter than 720 pixels get the shrunk output in Draw.
            if (GraphicsDevice.DisplayMode.Height < 720)
            {
                UseNarrowScreen = true;
            }
            else
            {
                UseNarrowScreen = false;

            }

            Content.RootDirectory = "Content";
            Window.Title = "Lunar Panda";

            // Runs before GameStages and Audio exist. With the stage still None, the setter skips
            // OnExit and StopAll and returns before any stage lookup.
            GameStage = GameStage.None;
            m_gameStats = new GameStats();

            Audio = new Audio("Content\\Audio\\LunarPandaGameAudio.xgs", "Content\\Audio\\Wave Bank.xwb", "Content\\Audio\\Sound Bank.xsb");

            // Initialize GamerServices
            Components.Add(new GamerServicesComponent(this));
        }

        public bool UseNarrowScreen { get; set; }

        public GameStage GameStage
        {
            private get
            {
                return m_gameStage;
            }
            set
            {
                // None has no entry in GameStages, so it is never exited or entered.
                if (m_gameStage != GameStage.None)
                {
                    GameStages[m_gameStage].OnExit();
                }

                // Null only during construction, before Audio is assigned.
                if (Audio != null)
                    Audio.StopAll();
                m_gameStage = value;

                if (m_gameStage == GameStage.None)
                    return;

                GameStages[m_gameStage].OnEnter();
                // Set after OnEnter, so the stage's next Update performs its first-frame setup.
                GameStages[m_gameStage].JustStarted = true;
            }
        }

        public void RestartStage()
        {
            // Assigning the current stage again still runs OnExit, OnEnter and JustStarted, which
            // restarts it.
            GameStage = m_gameStage;
        }

        public IAudio Audio { get; private set; }

        protected override void Initialize()
        {
            // Every enum value except None has an entry; Update and Draw look stages up here
            // directly.
            GameStages = new Dictionary<GameStage, IGameStage>
                              {
                                  { GameStage.Splash, new SplashStage(this) },
                                  { GameStage.MenuScreen, new MenuStage(this, m_gameStats) },
                                  { GameStage.Instructions, new InstructionsStage(this) },
                                  { GameStage.LevelIntro, new LevelIntroStage(this, m_gameStats) },
                                  { GameStage.MainGame, new MainGameStage(this, m_gameStats) },
                                  { GameStage.SafeLanding, new SafeLandingStage(this, m_gameStats) },
                                  { GameStage.Frak, new FrakStage(this) },
                                  { GameStage.Finale, new FinaleStage(this) },
                                  { GameStage.Credits, new CreditsStage() },
                                  { GameStage.Exit, new ExitStage(this) },
                              };

            // Runs before base.Initialize, which in XNA calls LoadContent, so every stage is
            // initialized before any stage loads content.
            GameStages.Values.ToList().ForEach(o => o.Initialize(m_graphics));

            base.Initialize();
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are compiled out unless
        /// DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }

        public static bool IsTrialMode
        {
            get { return Guide.IsTrialMode; }
        }

        protected override void LoadContent()
        {
            ResourceManager = new ResourceManager(Content);
            m_spriteBatch = new SpriteBatch(GraphicsDevice);
            Lightning.Art.Load(Content);

            Levels = ResourceManager.Load<LevelData[]>("LevelDesign");

            m_crt = ResourceManager.Load<Texture2D>("crt");

            GameStages.Values.ToList().ForEach(o => o.LoadContent());

            // Back-buffer-sized target that Draw renders into every frame before copying the
            // result to the screen.
            m_screenBuffer = new RenderTarget2D(GraphicsDevice, m_graphics.PreferredBackBufferWidth, m_graphics.PreferredBackBufferHeight);

            base.LoadContent();
        }

        public LevelData[] Levels { get; private set; }

        protected override void UnloadContent()
        {
            Content.Unload();
            base.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            Audio.Update();

            // First frame: start at the splash, since the constructor could not enter a stage
            // before GameStages existed.
            if (GameStage == GameStage.None)
            {
                GameStage = GameStage.Splash;
            }

            GameStage stage;
            // Repeats when the stage's Update switched to another stage; for example, Splash
            // failing to play switches to MenuScreen, whose Update then runs in this same frame.
            do
            {
                stage = GameStage;
                GameStages[stage].Update(gameTime);
            }
            while (stage != GameStage);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.SetRenderTarget(m_screenBuffer);
            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            GameStages[GameStage].Draw(m_spriteBatch);
            // Drawn last across the whole buffer, so the CRT texture lies on top of the stage's
            // output.
            m_spriteBatch.Draw(m_crt, new Rectangle(0, 0, m_screenBuffer.Width, m_screenBuffer.Height), Color.White);
            m_spriteBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            // The black clear shows as a border around the 90% rectangle when the narrow screen is
            // used.
            GraphicsDevice.Clear(Color.Black);
            m_spriteBatch.Begin();
            if (UseNarrowScreen)
            {
                m_spriteBatch.Draw(m_screenBuffer, m_narrowScreenRenderRect, Color.White);
            }
            else
            {
                // Unscaled, because the buffer is the same size as the back buffer.
                m_spriteBatch.Draw(m_screenBuffer, Vector2.Zero, Color.White);
            }
            m_spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Renders the given stage off-screen into a texture; SafeLandingStage draws it as its
        /// backdrop through ScreenShot.
        /// </summary>
        public void TakeScreenShot(IGameStage gameStage)
        {
            var graphicsDevice = m_graphics.GraphicsDevice;
            // A fresh target is made on every call and released once copied. The stage is drawn
            // without the CRT overlay, and ScreenShot is replaced and the old one released.
            var screenBuffer = new RenderTarget2D(graphicsDevice,
                                                  m_graphics.PreferredBackBufferWidth,
                                                  m_graphics.PreferredBackBufferHeight);
            graphicsDevice.SetRenderTarget(screenBuffer);
            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            gameStage.Draw(m_spriteBatch);
            m_spriteBatch.End();

            graphicsDevice.SetRenderTarget(null);

            if (ScreenShot != null)
                ScreenShot.Dispose();
            ScreenShot = screenBuffer.CreateFixedTexture2D();
            screenBuffer.Dispose();
        }

        public Texture2D ScreenShot { get; private set; }

        public static TheGame Instance
        {
            get
            {
                // Created on first access; later calls return the same instance.
                return s_instance = s_instance ?? new TheGame();
            }
        }
    }
}
