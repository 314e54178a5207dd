/*
 * Shows a crash picture over a screenshot for 1.5 seconds, plays the death sound and then returns
 * to the main game. The static PandaCrashRect must hold a value before the stage is entered,
 * because OnEnter reads its Value to place the picture above the crash and to pick the flipped
 * texture near the right edge. OnExit clears it again.
 */
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Stages
{
    public class FrakStage : IGameStage
    {
        private const double TotalStageSecs = 1.5;

        private readonly TheGame m_theGame;
        private Texture2D m_frak;
        private Texture2D m_frakFlipped;
        private double m_startTimeMs;
        private Vector2 m_frakOrigin;
        private ISound m_pandadeath;

        public FrakStage(TheGame theGame)
        {
            m_theGame = theGame;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
        }

        public void LoadContent()
        {
            ResourceManager content = TheGame.Instance.ResourceManager;
            m_frak = content.Load<Texture2D>("Frak");
            m_frakFlipped = content.Load<Texture2D>("FrakFlipped");
            m_pandadeath = TheGame.Instance.Audio.Request("pandadeath");
        }

        public void Update(GameTime gameTime)
        {
            if (JustStarted)
            {
                // The start time is taken from game time on the first Update, so the 1.5 seconds
                // count from that call.
                m_startTimeMs = gameTime.TotalGameTime.TotalMilliseconds;
                JustStarted = false;
                // Restarted from the start on every crash.
                m_pandadeath.Play(forceRestart: true);
            }

            double stageTimeSecs = (gameTime.TotalGameTime.TotalMilliseconds - m_startTimeMs) / 1000;
            if (stageTimeSecs >= TotalStageSecs)
            {
                m_theGame.GameStage = GameStage.MainGame;
            }
        }
        
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(m_theGame.ScreenShot, Vector2.Zero, Color.White);
            spriteBatch.Draw(FrakTexture, m_frakOrigin, Color.White);
        }
        
        private Texture2D FrakTexture { get; set; }

        public bool JustStarted { private get; set; }
        
        public static Rectangle? PandaCrashRect { private get; set; }
        
        public void OnEnter()
        {
            int frakPadding = 1280 - m_frak.Width;
            // frakX is clamped to the range from 0 to 1280 minus the picture width. For example, a
            // width of 200 and a crash centre of 1000 give 1000 - 100 + 65 = 965, which lies
            // within 0 to 1080. Since 965 is at least 1280 - 400 = 880, the flipped picture is
            // used and shifted left by half a width to x 865. Either way, the picture's bottom
            // rests on the crash rect's top.
            float frakX = MathHelper.Min(MathHelper.Max(0, PandaCrashRect.Value.Center.X - m_frak.Width / 2 + 65), frakPadding);
            if (frakX >= 1280 - m_frak.Width * 2)
            {
                FrakTexture = m_frakFlipped;
                m_frakOrigin = new Vector2(frakX - m_frak.Width / 2f, PandaCrashRect.Value.Top - m_frak.Height);
            }
            else
            {
                FrakTexture = m_frak;
                m_frakOrigin = new Vector2(frakX, PandaCrashRect.Value.Top - m_frak.Height);
            }
        }

        public void OnExit()
        {
            PandaCrashRect = null;
        }
    }
}
