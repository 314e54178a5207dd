/*
 * Loads the sepia shader from content and hands it to SimpleEffect, with no parameters.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Layers
{
    public class SepiaEffect : SimpleEffect
    {
        public SepiaEffect(ContentManager content) : base(content.Load<Effect>("FX/sepia")) { }
    }
}
