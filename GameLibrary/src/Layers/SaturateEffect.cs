/*
 * Wraps the saturate shader, with Saturation and Target acting as views over the shader's
 * parameters and no local copies, so reads return whatever the shader currently holds. The
 * constructor sets the defaults of red and 0.5.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Layers
{
    public class SaturateEffect : SimpleEffect
    {
        /// <param name="content">Global effect factory</param>
        public SaturateEffect(ContentManager content)
            : base(content.Load<Effect>("FX/saturate"))
        {
            Target = Color.Red;
            Saturation = 0.5f;
        }

        public float Saturation
        {
            get { return Effect.Parameters["Saturation"].GetValueSingle(); }
            set { Effect.Parameters["Saturation"].SetValue(value); }
        }

        public Color Target
        {
            get
            {
                var v = Effect.Parameters["TargetColor"].GetValueVector4();
                // The shader stores the color as a Vector4 with components from 0 to 1. This
                // converts it back into a Color, so a read returns the color written by the setter
                // below.
                return new Color(v);
            }
            set
            {
                Effect.Parameters["TargetColor"].SetValue(value.ToVector4());
            }
        }
    }
}
