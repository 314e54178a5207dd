/*
 * Plays the finale video full screen and then moves on to the credits. Playback starts on the
 * first Update. A stopwatch, checked against the video duration read in LoadContent, decides when
 * to leave. If Play throws, the stage goes straight to the credits, and OnExit stops the player.
 */
using System.Diagnostics;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace LunarPanda.Stages
{
    public class FinaleStage : IGameStage
    {
        private readonly IGame m_theGame;
        private double m_stageDurationSeconds;
        private Video m_video;
        private VideoPlayer m_player;
        private Rectangle m_screenRect;
        private Stopwatch m_stopwatch;

        public FinaleStage(IGame theGame)
        {
            m_theGame = theGame;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            // The rect covers the back buffer plus one extra pixel row, and each video frame is
            // stretched to fit it.
            m_screenRect = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight + 1);
        }

        public void LoadContent()
        {
            ResourceManager content = TheGame.Instance.ResourceManager;
            m_video = content.Load<Video>("finale");
            m_player = new VideoPlayer();
            m_stageDurationSeconds = m_video.Duration.TotalSeconds;
        }

        public void Update(GameTime gameTime)
        {
            if (JustStarted)
            {
                // The stopwatch measures real elapsed time rather than game time. It is started
                // before Play, so the field is set even when the catch path runs.
                m_stopwatch = Stopwatch.StartNew();
                try { m_player.Play(m_video); }
                catch
                {
                    // Don't know how to detect that video decoding isn't supported on this system. :(
                    m_theGame.GameStage = GameStage.Credits;
                }
                JustStarted = false;
            }
            else if (m_stopwatch.Elapsed.TotalSeconds >= m_stageDurationSeconds)
            {
                // The stage leaves once the stopwatch reaches the video's length.
                m_theGame.GameStage = GameStage.Credits;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            Texture2D tex = m_player.GetTexture();
            spriteBatch.Draw(tex, m_screenRect, Color.White);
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
