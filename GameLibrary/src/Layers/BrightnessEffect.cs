/*
 * Wraps the brightness shader loaded from content. Each value set is kept locally and pushed into
 * the shader's Brightness parameter, so the getter returns the last value set through this
 * property.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Layers
{
    public class BrightnessEffect : SimpleEffect
    {
        private float m_brightness;

        public BrightnessEffect(ContentManager content)
            : base(content.Load<Effect>("FX/brightness"))
        {
        }

        public float Brightness
        {
            get { return m_brightness; }
            set
            {
                m_brightness = value;
                Effect.Parameters["Brightness"].SetValue(value);
            }
        }
    }
}
