/*
 * Cross-fades from the current screen texture to a new one over a fixed duration. FadeTo sets the
 * target and creates a timer. Update starts that timer on its first tick, sets m_transitionFactor
 * from the timer's completeness, and once the timer finishes makes the target the current screen.
 * Draw layers the current screen at alpha 1 minus the factor and the target at alpha equal to the
 * factor, both tinted by maxBrightness.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    public class ScreenFader
    {
        // variables
        private readonly int m_fadeDurationMs;
        private readonly float m_maxBrightness;
        private Texture2D m_currentScreen, m_targetScreen;
        private CountdownTimer m_transitionTimer;
        private float m_transitionFactor;

        // constructor
        public ScreenFader(int fadeDurationMs, float maxBrightness)
        {
            m_fadeDurationMs = fadeDurationMs;
            m_maxBrightness = maxBrightness;
            Reset();
        }

        public void Reset()
        {
            m_currentScreen = null;
            m_targetScreen = null;
            m_transitionFactor = 0f;
        }

        #region Public methods

        public void Draw(SpriteBatch spriteBatch)
        {
            if (m_currentScreen != null)
                spriteBatch.Draw(m_currentScreen, Vector2.Zero, new Color(m_maxBrightness, m_maxBrightness, m_maxBrightness, 1f - m_transitionFactor));
            if (m_targetScreen != null)
                spriteBatch.Draw(m_targetScreen, Vector2.Zero, new Color(m_maxBrightness, m_maxBrightness, m_maxBrightness, m_transitionFactor));
        }

        public void FadeTo(Texture2D targetScreen)
        {
            m_targetScreen = targetScreen;
            // Calling this during a fade replaces the target and restarts the timing. The current
            // screen stays, and the earlier target is never shown fully.
            m_transitionTimer = new CountdownTimer(m_fadeDurationMs);
        }

        public void Update(GameTime gameTime)
        {
            if (m_transitionTimer == null) return;

            // The timer is started lazily with the first Update's game time, because FadeTo
            // receives no game time.
            if (!m_transitionTimer.Started)
                m_transitionTimer.Start(gameTime);

            if (m_transitionTimer.Finished(gameTime))
            {
                m_transitionTimer = null;
                // The factor goes back to 0 so the newly promoted screen draws fully opaque and
                // nothing is blended over it.
                m_transitionFactor = 0;
                m_currentScreen = m_targetScreen;
                m_targetScreen = null;
                return;
            }

            m_transitionFactor = (float)m_transitionTimer.Completeness(gameTime);
        }

        #endregion Public methods
    }
}
