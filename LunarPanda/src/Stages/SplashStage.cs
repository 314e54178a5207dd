/*
 * Plays the intro video full-screen and moves to the menu when any of these happens: the stopwatch
 * reaches the video's duration, the player presses A, Start, Escape or Space, or playback throws.
 * The duration is read once at load time. The stopwatch starts on the first Update after entering,
 * and input is checked only from the next frame on. OnExit stops the player so the video does not
 * run on behind the menu.
 */
using System.Diagnostics;
using GameLibrary;
using LunarPanda.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LunarPanda.Stages
{
    public class SplashStage : IGameStage
    {
        readonly IGame m_theGame;
        double m_stageDurationSeconds;
        Video m_video;
        VideoPlayer m_player;
        Rectangle m_screenRect;
        Stopwatch m_stopwatch;

        public SplashStage(IGame theGame)
        {
            m_theGame = theGame;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            // Height is one pixel more than the back buffer, so the stretched video reaches one
            // row past the bottom edge.
            m_screenRect = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight + 1);
        }

        public void LoadContent()
        {
            var resourceManager = TheGame.Instance.ResourceManager;
            m_video = resourceManager.Load<Video>("intro");
            m_player = new VideoPlayer();
            m_stageDurationSeconds = m_video.Duration.TotalSeconds;
        }

        public void Update(GameTime gameTime)
        {
            if (JustStarted)
            {
                GamePads.SetFocusedPlayer(null);
                m_stopwatch = Stopwatch.StartNew();
                // If Play throws, the splash is skipped; TheGame's update loop sees the stage
                // change and runs the menu's Update in the same frame.
                try
                {
                    m_player.Play(m_video);
                }
                catch
                {
                    m_theGame.GameStage = GameStage.MenuScreen;
                }
                JustStarted = false;
            }
            else
            {
                var gamePadStates = GamePads.GetState();
                var keyboardState = Keyboard.GetState();
                // Only reached after the first frame, so m_stopwatch has already been created when
                // it is read below.
                bool bailOut = GamePads.IsPressed(gamePadStates, Buttons.A) || GamePads.IsPressed(gamePadStates, Buttons.Start)
                    || keyboardState.IsKeyDown(Keys.Escape) || keyboardState.IsKeyDown(Keys.Space);
                if (bailOut || m_stopwatch.Elapsed.TotalSeconds >= m_stageDurationSeconds)
                    m_theGame.GameStage = GameStage.MenuScreen;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            // GetTexture returns the current video frame, which is stretched over m_screenRect.
            spriteBatch.Draw(m_player.GetTexture(), m_screenRect, Color.White);
        }

        public bool JustStarted { private get; set; }

        public void OnEnter()
        {
        }

        public void OnExit()
        {
            m_player.Stop();
        }
    }
}
