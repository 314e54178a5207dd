/*
 * Runs one level of play: each Update handles pausing, checks the panda against the level actors
 * and the lunar surface, moves everything, and picks the next stage, while Draw paints the layers
 * back to front. Initialize must run before LoadContent, which builds the snow field and pause
 * menu. OnEnter must run before Update, because it resets every actor for the current LevelData
 * and creates the start-of-level invincibility timer and the level name adorner that Update uses.
 * The first Update after OnEnter only starts that timer, so collisions and landings are ignored
 * for that frame. Leaving the stage means assigning the game's GameStage.
 */
using GameLibrary;
using System;
using System.Linq;
using LunarPanda.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyDataTypes;

namespace LunarPanda.Stages
{
    public class MainGameStage : IGameStage
    {
        /// <summary>
        /// Compared against a squared distance, so no square root is needed; 14400 is 120 squared,
        /// so the music switches inside a distance of 120 in the surface's units.
        /// </summary>
        private const float LandingMusicDistanceTriggerSquared = 14400f; // trigger just before landing.

        private readonly IGame m_theGame;


        private GraphicsDeviceManager m_graphics;
        private GameBackground m_gameBackground;
        private LunarSurface m_lunarSurface;
        /// <summary>
        /// Scroll offset shared by the background, actors, snow, surface and panda. OnEnter sets it
        /// from the level data and the panda's Update can change it through ref.
        /// </summary>
        private int m_backgroundScroll;

        private ISound m_pauseFx;
        private SpaceJunk m_spaceJunk;
        private ShootingStars m_shootingStars;
        private PlanetJunk m_planetJunk;

        private Texture2D m_paws;

        private AsteroidField m_asteroidField;
        private MineField m_mineField;
        private Hovercraft m_hovercraft;
        private ForceField m_forceField;
        private FuelPods m_fuelPods;

        private ISound m_flyingMusic,m_landingMusic;
        private LevelNameAdorner m_levelNameAdorner;
        private SpriteFont m_levelNameFont;
        private bool m_isPaused;
        /// <summary>
        /// Their order fixes the order of updates and collision checks. The first collision that
        /// asks for a stage change ends the frame, so earlier entries win.
        /// </summary>
        private LevelActors[] m_levelActors;
        /// <summary>
        /// Set in OnEnter and cleared by the first Update, which then skips collision and landing
        /// checks.
        /// </summary>
        private bool m_firstCall;

        public GameStats GameStats { get; private set; }

        private PauseInputDetector m_pauseInputDetector;
        private Menu m_pauseMenu;
        private readonly Hud m_hud;
        /// <summary>
        /// The landing-change timer is null whenever no such invincibility is running, and
        /// GetIsMortal treats null as finished.
        /// </summary>
        private CountdownTimer m_invincibleAtGameStartTimer, m_invincibleAfterLandingPositionChangeTimer;
        private bool m_isPandaNearLandingZone;
        private SnowField m_snow;

        public Panda MrPanda { get; private set; }

        public MainGameStage(IGame theGame, GameStats gameStats)
        {
            m_theGame = theGame;
            GameStats = gameStats;
            m_hud = new Hud(this);
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            m_graphics = graphics;
            m_gameBackground = new GameBackground();
            m_lunarSurface = new LunarSurface(m_theGame);
            m_spaceJunk = new SpaceJunk(m_gameBackground);
            m_shootingStars = new ShootingStars(m_gameBackground);
            m_planetJunk = new PlanetJunk(m_gameBackground);
            m_mineField = new MineField(m_gameBackground);
            m_hovercraft = new Hovercraft(m_gameBackground,m_theGame.Audio);
            m_asteroidField = new AsteroidField(m_gameBackground);
            m_forceField = new ForceField(m_gameBackground,m_theGame.Audio);
            m_fuelPods = new FuelPods(m_gameBackground);

            m_gameBackground.Initialize(m_graphics);
            m_lunarSurface.Initialize(m_graphics);

            // Drawing filters this list by ZOrder, so within each layer this order also sets which
            // actor is painted over which.
            m_levelActors = new LevelActors[] { m_shootingStars, m_planetJunk, m_spaceJunk, m_mineField, m_forceField, m_asteroidField, m_fuelPods, m_hovercraft };
            foreach (var actor in m_levelActors)
            {
                actor.Initialize(m_graphics);        
            }

            MrPanda = new Panda(m_theGame, GameStats);
            MrPanda.Initialize(m_graphics);

            m_pauseInputDetector = new PauseInputDetector();
            m_pauseInputDetector.Triggered += TogglePause;
        }

        private void SetGameMusic(bool playLandingMusic)
        {
            if(playLandingMusic)
            {
                m_flyingMusic.Stop();
                m_landingMusic.Play();
                return;
            }
            m_landingMusic.Stop();
            m_flyingMusic.Play();
        }

        private bool GetIsPandaNearLandingZone()
        {
            // The center of the panda's screen bounds is an integer Point, so it is converted to a
            // Vector2 for the distance query.
            var pandaCenter = MrPanda.CurrentSprite.ScreenBounds.Center;

            var distanceSquared = m_lunarSurface.DistanceFromLandingZoneSquared(new Vector2(pandaCenter.X, pandaCenter.Y));

            return distanceSquared < LandingMusicDistanceTriggerSquared;
            
        }

        private bool IsPandaNearLandingZone
        {
            get { return m_isPandaNearLandingZone; }
            set
            {
                // Returning early on an unchanged value means Update can assign this every frame
                // without restarting the music.
                if (m_isPandaNearLandingZone == value) return;
                m_isPandaNearLandingZone = value;

                SetGameMusic(m_isPandaNearLandingZone);
            }
        }

        public void LoadContent()
        {
            var resource = TheGame.Instance.ResourceManager;

            m_pauseFx = m_theGame.Audio.Request("pause");

            m_landingMusic = m_theGame.Audio.Request("landingmusic");
            m_flyingMusic = m_theGame.Audio.Request("flyingmusic");


            MrPanda.LoadContent(resource);

            m_gameBackground.LoadContent(resource);

            m_lunarSurface.LoadContent(resource);

            MrPanda.BackgroundHeight = m_gameBackground.Height;

            foreach (var actor in m_levelActors)
            {
                actor.LoadContent();
            }

            m_hud.LoadContent(resource);
            
            m_paws = resource.Load<Texture2D>("paws");

            m_levelNameFont = resource.Load<SpriteFont>("Fonts/Retro41");

            // Snow covers the full background width but only the back buffer's height.
            m_snow = new SnowField(m_gameBackground.Width, m_graphics.PreferredBackBufferHeight)
                         {
                             FlakeTexture = resource.Load<Texture2D>("SnowFlake")
                         };

            m_pauseMenu = new PawsMenu(m_graphics, this);
        }

        public void Update(GameTime gameTime)
        {
            // Updated even while paused, so the pause input can also resume the game.
            m_pauseInputDetector.Update();

            // If the system Guide overlay opens during play, the game pauses itself. When already
            // paused, this is skipped so the pause is not undone.
            if (!m_isPaused && Guide.IsVisible)
            {
                TogglePause();
            }

            if (m_isPaused)
            {
                m_pauseMenu.Update(gameTime);
                return;
            }

            m_snow.Update(gameTime);

            // Worked out once per frame and used both for collisions and for landings.
            var isMortal = GetIsMortal(gameTime);

            if (!m_firstCall)
            {
                IsPandaNearLandingZone = GetIsPandaNearLandingZone();

                // A panda whose top edge has dropped below the bottom of the back buffer counts as
                // a crash.
                if (MrPanda.CurrentSprite.ScreenBounds.Top > m_graphics.PreferredBackBufferHeight)
                {
                    GoToNextStage(false, 0);
                    return;
                }
                
                LevelActor collidingActor;
                foreach (var actors in m_levelActors)
                {
                    if (actors.CollidesWith(MrPanda.CurrentSprite, out collidingActor))
                    {
                        bool goToFrakStage;
                        bool goToFinaleStage;
                        actors.OnCollision(collidingActor, GameStats, LevelData, out goToFrakStage, out goToFinaleStage);
                        if (goToFrakStage)
                        {
                            // While invincible, a crash is ignored, but only the panda moves this
                            // frame. The remaining actors are not checked and nothing else is
                            // updated.
                            if (!isMortal)
                            {
                                MrPanda.Update(gameTime, ref m_backgroundScroll);
                                return;
                            }
                            GoToNextStage(false, 0);
                            return;
                        }
                        if (goToFinaleStage)
                        {
                            m_flyingMusic.Stop();
                            // In trial mode, reaching the finale sends the player back to the menu
                            // instead.
                            m_theGame.GameStage = TheGame.IsTrialMode ? GameStage.MenuScreen : GameStage.Finale;
                            return;
                        }
                    }
                }

                bool safeLanding;
                int landingMultiplier;

                if (ThePandaHasLanded(out safeLanding, out landingMultiplier))
                {
                    // Touching down badly while still invincible is ignored and play goes on.
                    // Touching down anywhere else only counts once the panda is mortal, and it
                    // ends as a crash unless safeLanding is true.
                    if (safeLanding || isMortal)
                    {
                        GoToNextStage(safeLanding, landingMultiplier);
                        return;
                    }
                }

            }
            else
            {
                m_firstCall = false;
                m_invincibleAtGameStartTimer.Start(gameTime);
                // Drops any landing-change timer left over from the previous level.
                m_invincibleAfterLandingPositionChangeTimer = null;
            }

            
            m_levelNameAdorner.Update(gameTime);

            foreach (var actor in m_levelActors)
            {
                actor.Update(gameTime,MrPanda, m_backgroundScroll);
            }
            // Sampled before and after the panda's update. A change in whether the feet are near
            // terrain starts a short invincibility.
            var isPandaNearTerrain= MrPanda.IsFeetNearTerrain;
            MrPanda.Update(gameTime, ref m_backgroundScroll);

            var  isPandaNearTerrainAfterPandaUpdate = MrPanda.IsFeetNearTerrain;

            if (isPandaNearTerrain!=isPandaNearTerrainAfterPandaUpdate)
            {
                MakeTemporarilyInvincible(gameTime);
            }

            m_hud.Update(gameTime);
        }

        /// <summary>
        /// Reuses the running timer when there is one and restarts it. Its Complete handler sets
        /// the field back to null, so GetIsMortal sees the panda as mortal again.
        /// </summary>
        private void MakeTemporarilyInvincible(GameTime gameTime)
        {
            if(m_invincibleAfterLandingPositionChangeTimer==null){
                m_invincibleAfterLandingPositionChangeTimer = new CountdownTimer(60);
                m_invincibleAfterLandingPositionChangeTimer.StartEvent += (sender, args) => { };
                m_invincibleAfterLandingPositionChangeTimer.Complete += (sender, args) => { m_invincibleAfterLandingPositionChangeTimer = null; };
            }
            m_invincibleAfterLandingPositionChangeTimer.Start(gameTime);
            
        }

        private bool GetIsMortal(GameTime gameTime)
        {
            var mortalFromGameStart = m_invincibleAtGameStartTimer.Finished(gameTime);
            var mortalFromLandingPositionChange = m_invincibleAfterLandingPositionChangeTimer == null ||
                                                  m_invincibleAfterLandingPositionChangeTimer.Finished(gameTime);
            // The panda can only die once both invincibility periods are over.
            return mortalFromGameStart && mortalFromLandingPositionChange;
        }

        /// <summary>
        /// When pausing, it captures a screenshot for Draw to show, stops all audio and tells busy
        /// actors to pause. When resuming, it restarts music based on the stored near-zone flag,
        /// because the IsPandaNearLandingZone setter only acts on a change. The paused flag is
        /// flipped last.
        /// </summary>
        public void TogglePause()
        {
            m_pauseMenu.ResetSelection();

            bool toggle = !m_isPaused;
            if (toggle)
            {
                m_theGame.TakeScreenShot(this);
                
                m_theGame.Audio.StopAll();

                MrPanda.StopSounds();

                m_pauseMenu.ResetSelection();

                foreach (var active in m_levelActors.Where(o=>o.HasActiveActors))
                {
                    active.OnGamePause();
                }
                m_pauseFx.Play();
            }
            else
            {
                if(IsPandaNearLandingZone)
                {
                    m_flyingMusic.Stop();
                    m_landingMusic.Play();
                }
                else
                {
                    m_landingMusic.Stop();
                    m_flyingMusic.Play();
                }
                foreach (var active in m_levelActors.Where(o => o.HasActiveActors))
                {
                    active.OnGameResume();
                }
            }
            m_isPaused = toggle;
        }

        /// <summary>
        /// A safe landing stores the multiplier and advances the level. Any other outcome records
        /// the panda's screen bounds for FrakStage and goes there.
        /// </summary>
        private void GoToNextStage(bool safeLanding, int landingMultiplier)
        {
            m_flyingMusic.Stop();
            m_theGame.TakeScreenShot(this);
            if (safeLanding)
            {
                GameStats.LandingMultiplier = landingMultiplier;
                m_theGame.GameStage = GameStage.SafeLanding;
                if (TheGame.IsTrialMode)
                {
                    // LevelData is derived from GameStats.Level and wraps around, so each step is
                    // checked against a new level. For example, from level 2, if level 3 is hidden
                    // in trial mode and level 4 is shown, the result is 4.
                    do
                    {
                        GameStats.Level++;
                    } while (!LevelData.ShowInTrialMode);
                }
                else
                {
                    GameStats.Level++;
                }
            }else
            {
                FrakStage.PandaCrashRect = MrPanda.CurrentSprite.ScreenBounds;
                m_theGame.GameStage = GameStage.Frak;
            }
        }


        public void Draw(SpriteBatch spriteBatch)
        {

            if (m_isPaused)
            {
                // The frozen frame from TogglePause is tinted gray behind the pause graphic and
                // menu.
                spriteBatch.Draw(m_theGame.ScreenShot, Vector2.Zero, Color.Gray);
                var pausePosition = new Vector2(420, 100f);
                spriteBatch.Draw(m_paws, pausePosition, Color.White);
                m_pauseMenu.Draw(spriteBatch);
                return;
            }

            // Layers from back to front: background, actors behind the moons, moons, actors in
            // front of the moons, snow, surface, front-most actors, landing zones, panda, HUD and
            // level name.
            m_gameBackground.DrawBackground(spriteBatch, m_backgroundScroll);

            foreach (var actor in m_levelActors)
            {
                if (actor.ZOrder == LevelActors.ZOrdering.BehindMoons) actor.Draw(spriteBatch);
            }

            m_gameBackground.DrawMoons(spriteBatch, m_backgroundScroll);

            foreach (var actor in m_levelActors)
            {
                if (actor.ZOrder == LevelActors.ZOrdering.InFrontOfMoons) actor.Draw(spriteBatch);
            }
            m_snow.Draw(spriteBatch, m_backgroundScroll);
            
            m_lunarSurface.DrawSurface(spriteBatch, m_backgroundScroll);

            foreach (var actor in m_levelActors)
            {
                if (actor.ZOrder == LevelActors.ZOrdering.FrontMost) actor.Draw(spriteBatch);
            }

            m_lunarSurface.DrawLandingZones(spriteBatch, m_backgroundScroll);

            MrPanda.Draw(spriteBatch, m_backgroundScroll);
            m_hud.Draw(spriteBatch);
            m_levelNameAdorner.Draw(spriteBatch);
        }

        /// <summary>
        /// Returns true on any contact with the surface. safeLanding is true only when the panda is
        /// near a landing zone, its absolute angle and its speed are within the panda's limits, and
        /// the score from its feet is above zero. A contact away from any zone returns true with
        /// safeLanding false.
        /// </summary>
        private bool ThePandaHasLanded(out bool safeLanding, out int landingMultiplier)
        {
            safeLanding = false;
            landingMultiplier = 0;
            bool isNearLandingZone;
            var landed = m_lunarSurface.CollidesWith(MrPanda.CurrentSprite, out isNearLandingZone);
            if (!landed) return false;
            if (!isNearLandingZone)
            {
                return true;
            }

            var isAngleSafe = Math.Abs(MrPanda.DisplayAngle) <= Panda.MaxLandingAngle;
            var isSpeedSafe = MrPanda.DisplaySpeed <= Panda.MaxLandingSpeed;
            if (isAngleSafe && isSpeedSafe)
            {
                Vector2 leftFoot;
                Vector2 rightFoot;
                LunarPanda.Objects.Panda.GetFootCoordinates(out leftFoot , out rightFoot );
                landingMultiplier = m_lunarSurface.GetScoreFromFeet(MrPanda.CurrentSprite, leftFoot, rightFoot);
                safeLanding = landingMultiplier > 0;

            }
            return true;
        }

        public bool JustStarted
        {
            // Setting this has no effect; the stage does not use the value.
            set { }
        }

        public void OnEnter()
        {
            foreach (var actor in m_levelActors)
            {
                actor.Reset(LevelData);
            }

            m_lunarSurface.Reset(LevelData);

            // Landing targets from every actor, plus the surface itself, are handed to the panda's
            // reset.
            var levelActorLandingPlaceHolders = m_levelActors.SelectMany(o => o.LandingTargets).ToList();
            levelActorLandingPlaceHolders.Add(m_lunarSurface);

            MrPanda.Reset(LevelData, levelActorLandingPlaceHolders);

            m_gameBackground.Reset();

            m_backgroundScroll = LevelData.BackgroundScroll;

            m_flyingMusic.Play();

            m_pauseInputDetector.Reset();

            m_isPaused = false;

            m_firstCall = true;

            m_levelNameAdorner = new LevelNameAdorner(m_graphics, m_levelNameFont, LevelData.LevelName);

            GameStats.Fuel = LevelData.InitialFuel;
            GameStats.LandingMultiplier = 0;

            // Invincibility after the level starts; the first Update starts it.
            m_invincibleAtGameStartTimer = new CountdownTimer(1000);
            m_invincibleAtGameStartTimer.StartEvent += (sender, args) => { };
            m_invincibleAtGameStartTimer.Complete += (sender, args) => { };
            m_snow.IsSnowing = LevelData.IsSnowing;

            GC.Collect();
        }

        /// <summary>
        /// Level is 1-based and wraps around the level list. With 3 levels, level 4 maps to index
        /// 0.
        /// </summary>
        public LevelData LevelData { get { return m_theGame.Levels[(GameStats.Level-1) % m_theGame.Levels .Length]; } }

        /// <summary>
        /// Stops actor and panda activity and any gamepad vibration when leaving the stage.
        /// </summary>
        public void OnExit()
        {
            foreach (var actor in m_levelActors)
            {
                actor.OnExit();    
            }
            MrPanda.OnStageExit();

            GamePads.StopAllVibration();
        }
    }
}
