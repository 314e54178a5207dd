/*
 * Shows a level name on a half-transparent red bar near the bottom of the screen. The bar grows
 * out from the left edge, holds, and shrinks back, then marks itself complete. Timing starts at
 * the first Update, and the bar has zero width until an Update has run.
 */
namespace LunarPanda.Objects {
    using GameLibrary;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class LevelNameAdorner : AnimatedAdorner {
        private const int Height = 60;
        /// <summary>
        /// Timeline in milliseconds from the first update: expand from 0 to 800, full width until
        /// 2800, contract until 3600, then complete.
        /// </summary>
        private const int Phase0time = 800;
        private const int Phase0end = 800;
        private const int Phase2start = 2800;
        private const int Phase2time = 800;
        private const int Phase2end = 3600;

        private readonly GraphicsDeviceManager m_graphics;
        private readonly SpriteFont m_font;
        private readonly string m_levelName;
        private readonly int m_y;

        private double m_width;
        private double m_startTimeMs;
        private readonly int m_maxWidth;
        private Vector2 m_levelNameBounds;

        public LevelNameAdorner(GraphicsDeviceManager graphics, SpriteFont font, string levelName) {
            m_graphics = graphics;
            m_font = font;
            m_levelName = levelName;
            m_y = graphics.PreferredBackBufferHeight - (Height + 30);
            m_levelNameBounds = m_font.MeasureString(m_levelName);
            // For a 1280-wide screen and a 200-pixel name, the maximum is max(426.7, 300),
            // truncated to 426.
            m_maxWidth = (int) MathHelper.Max(m_graphics.PreferredBackBufferWidth/3f, m_levelNameBounds.X + 100);
        }

        public override void Update(GameTime gameTime) {
            if (IsComplete) return;
            var phase = GetPhaseAndTime(gameTime, out var phaseTimeMs);
            switch (phase) {
                case 0: // expand
                    // At 400 ms the bar is half of m_maxWidth; contraction mirrors this, so at
                    // 3200 ms it is half again.
                    m_width = 1.0*phaseTimeMs/Phase0time*m_maxWidth;
                    break;
                case 1: // maxed
                    m_width = m_maxWidth;
                    break;
                case 2: // contract
                    m_width = m_maxWidth*(1 - 1.0*phaseTimeMs/Phase2time);
                    break;
                default:
                    m_width = 0; // not visible
                    break;
            }
        }

        public override void Draw(SpriteBatch spriteBatch) {
            if (IsComplete) return;
            spriteBatch.DrawFilledRect(new Rectangle(0, m_y, (int) m_width, Height), new Color(1f, 0, 0, 0.5f));
            // The text ends 30 pixels left of the bar's right edge, so it slides in and out with
            // the bar and starts hidden off the left side; it is centred vertically in the bar.
            spriteBatch.DrawString(m_font, m_levelName, new Vector2((float) (m_width - m_levelNameBounds.X - 30), m_y + (Height - m_levelNameBounds.Y)/2), Color.White);
        }

        private int GetPhaseAndTime(GameTime gameTime, out int currentPhaseTimeMs) {
            // A start time below 0.1 means not yet started, so the first call records the current
            // game time.
            if (m_startTimeMs < 0.1) {
                m_startTimeMs = gameTime.TotalGameTime.TotalMilliseconds;
            }
            var currentTime = gameTime.TotalGameTime.TotalMilliseconds - m_startTimeMs;
            if (currentTime <= Phase0end) {
                currentPhaseTimeMs = (int) currentTime;
                return 0;
            }
            if (currentTime <= Phase2start) {
                currentPhaseTimeMs = (int) (currentTime - Phase0end);
                return 1;
            }
            if (currentTime <= Phase2end) {
                currentPhaseTimeMs = (int) (currentTime - Phase2start);
                return 2;
            }
            // Past the last phase the adorner marks itself complete here, which makes later Update
            // and Draw calls return at once.
            IsComplete = true;
            currentPhaseTimeMs = 0;
            return 3;
        }
    }
}
