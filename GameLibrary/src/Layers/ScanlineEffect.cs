/*
 * Loads the scanline shader from content and hands it to SimpleEffect, with no parameters of its
 * own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.Layers
{
    public class ScanlineEffect : SimpleEffect
    {
        public ScanlineEffect(ContentManager content) : base(content.Load<Effect>("FX/scanlines")) { }
    }
}
