using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    /// <summary>
    ///     A single focusable text
    /// </summary>
    public class FocusableText
    {
        /// <summary>
        ///     Font to use to draw text
        /// </summary>
        private readonly SpriteFont m_font;

        /// <summary>
        ///     The current text
        /// </summary>
        private string m_text;

        /// <summary>
        ///     <see cref="IsFocused" />
        /// </summary>
        private bool m_isFocused;

        /// <summary>
        ///     Point from where a text will be draw
        /// </summary>
        private Vector2 m_origin;

        /// <summary>
        /// Screen position to draw at
        /// </summary>
        private readonly Vector2 m_position;

        /// <summary>
        ///     Used to determine first access 
        /// </summary>
        private bool m_firstCall;

        /// <summary>
        ///     The startup time elapsed from the game's
        /// </summary>
        private double m_startTimeElapsedMs;

        /// <summary>
        ///     The period of animation
        /// </summary>
        private readonly int m_periodMs;

        /// <summary>
        ///     Current time value (in animation periods) for animation procces
        /// </summary>
        private float m_animValue;

        /// <summary>
        ///     Animated scale
        /// </summary>
        private readonly AnimatedScale m_animatedScale;

        /// <summary>
        ///     <see cref="IsEnabled" />
        /// </summary>
        private bool m_isEnabled;

        /// <summary>
        ///     Text to draw
        /// </summary>
        public string Text
        {
            get { return m_text; }
            set
            {
                // Setting the same string again skips the re-measuring.
                if (m_text == value) return;
                m_text = value;
                var size = m_font.MeasureString(m_text);
                // Centring the origin makes the rotation and the scale act around the middle of
                // the text instead of its top-left corner.
                m_origin = new Vector2(size.X/2, size.Y/2);
            }
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="font">Font to use</param>
        /// <param name="s">Text to draw</param>
        /// <param name="x">Screen X position to draw text at</param>
        /// <param name="y">Screen Y position to draw text at</param>
        public FocusableText(SpriteFont font, string s, int x, int y)
        {
            m_font = font;
            // The font must be assigned before Text, because the Text setter measures the string
            // with it.
            Text = s;
            m_position = new Vector2(x, y);
            m_firstCall = true;

            m_periodMs = 2000;
            // The scale starts animating in its own 150-unit steps, separate from the 2000 ms sway
            // period.
            m_animatedScale = new AnimatedScale(150);
            // m_isEnabled starts false, so this assignment passes the equality check and really
            // sets it.
            IsEnabled = true;
        }

        /// <summary>
        ///     Is the text focused
        /// </summary>
        public bool IsFocused
        {
            //property
            get { return m_isFocused; }
            set
            {
                if (m_isFocused == value) return;
                // A disabled text can never gain focus, but it may still lose it, which IsEnabled
                // relies on.
                if (!m_isEnabled)
                    if (value)
                        return;
                m_isFocused = value;
                if (m_isFocused)
                    //if focused scale up the text
                    m_animatedScale.ToUpper();
                else
                    //scale down the text
                    m_animatedScale.ToLower();
            }
        }

        /// <summary>
        ///     Sets is the text enabled
        /// </summary>
        public bool IsEnabled
        {
            //property
            get { return m_isEnabled; }
            set
            {
                if (m_isEnabled == value) return;
                m_isEnabled = value;
                // Dropping focus here also starts the scale-down animation, so a disabled item
                // does not stay enlarged.
                if (!m_isEnabled)
                    //lose the focus
                    IsFocused = false;
            }
        }

        /// <summary>
        /// Updates self
        /// </summary>
        /// <param name="gameTime">Game time stamp information</param>
        public void Update(GameTime gameTime)
        {
            //save time on first access
            if (m_firstCall)
            {
                m_firstCall = false;
                // The sway is timed from the first Update, not from game start, so every item
                // begins its swing at angle zero.
                m_startTimeElapsedMs = gameTime.TotalGameTime.TotalMilliseconds;
            }

            //calculates animation time value
            m_animValue = (float) ((gameTime.TotalGameTime.TotalMilliseconds - m_startTimeElapsedMs)/m_periodMs);

            //animate
            m_animatedScale.Update(gameTime);
        }

        /// <summary>
        /// Draws text
        /// </summary>
        /// <param name="spriteBatch">Sprite batcg</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Scale is a 4:1 blend of 1 and the animated value, so it only gets a fifth of the
            // animated change: a value of 1 draws at 1.0 and a value of 2 would draw at 1.2.
            var scale = (4 + m_animatedScale.Value)/5;
            //rotate to and fro
            var angle = (float) Math.Sin(MathHelper.ToRadians(m_animValue*360))*0.1f*m_animatedScale.Value;
            //color (greyscale)
            var col = (1 + m_animatedScale.Value) / (IsEnabled ? 2 : 6);
            // The three equal channels give a grey; a disabled item is divided by 6 rather than 2,
            // so it is three times dimmer.
            Color color = new Color(col, col, col);
            spriteBatch.DrawString(m_font, Text, m_position, color, angle, m_origin, scale, SpriteEffects.None, 0);
        }
    }
}
