/*
 * Cross-fades between two strings drawn at a screen anchor: the current text fades out while the
 * target fades in over a fixed duration. FadeTo sets the target and a fresh timer; Update starts
 * that timer on the first frame it sees and turns its progress into the transition factor; Draw
 * uses that factor as alpha. When the timer finishes, the target becomes the current text and the
 * fader stays idle until the next FadeTo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    public class TextFader
    {
        private readonly int m_fadeDurationMs;
        private readonly SpriteFont m_font;
        /// <summary>
        /// Null means nothing to draw; construction and Reset leave both texts null.
        /// </summary>
        private string m_currentText;

        private CountdownTimer m_transitionTimer;
        /// <summary>
        /// Timer progress used as alpha for the target text, and one minus it for the current text.
        /// </summary>
        private float m_transitionFactor;
        private string m_targetText;

        public TextFader(int fadeDurationMs, SpriteFont font)
        {
            this.m_fadeDurationMs = fadeDurationMs;
            this.m_font = font;

            Reset();
        }

        public void Reset()
        {
            m_currentText = null;
            m_targetText = null;
            m_transitionFactor = 0.0f;
        }

        public void Draw(SpriteBatch spriteBatch, Alignment screenAlignment, int screenMargin)
        {
            // Clears the current render target to black first, wiping anything drawn earlier in
            // the frame.
            spriteBatch.GraphicsDevice.Clear(Color.Black);

            // Only fade current text out if it exists
            if (m_currentText != null)
                spriteBatch.DrawString(m_font, m_currentText, new Color(1, 1, 1, 1 - m_transitionFactor), screenAlignment, screenMargin);

            // Only fade new text in if it exists
            if (m_targetText != null)
                spriteBatch.DrawString(m_font, m_targetText, new Color(1, 1, 1, m_transitionFactor), screenAlignment, screenMargin);
        }

        public void FadeTo(string text)
        {
            m_targetText = text;
            // The timer is not started here; Update starts it, so timing begins at that frame's
            // game time. Calling FadeTo mid-fade replaces the target and restarts timing, dropping
            // the text that was fading in.
            m_transitionTimer = new CountdownTimer(m_fadeDurationMs);
        }

        public void Update(GameTime gameTime)
        {
            if (m_transitionTimer == null)
                return;

            if (!m_transitionTimer.Started)
                m_transitionTimer.Start(gameTime);

            if (m_transitionTimer.Finished(gameTime))
            {
                // Swaps the target into current and zeroes the factor, so Draw shows the new text
                // at full alpha.
                m_transitionTimer = null;
                m_transitionFactor = 0;
                m_currentText = m_targetText;
                m_targetText = null;
            }
            else
            {
                m_transitionFactor = (float)m_transitionTimer.Completeness(gameTime);
            }
        }
    }

}
