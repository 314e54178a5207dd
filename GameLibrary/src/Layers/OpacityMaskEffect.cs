/*
 * Loads the opacity mask shader from content and hands it to SimpleEffect, with no extra
 * parameters.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.Layers
{
    public class OpacityMaskEffect : SimpleEffect
    {

        public OpacityMaskEffect(ContentManager content) : base(content.Load<Effect>("FX/opacityMask")) { }
    }
}
