/*
 * Immutable bundle of a sprite sheet with the scale and vertical offset to use for it, all fixed
 * by the constructor.
 */
using GameLibrary;

namespace LunarPanda.Objects
{
    internal class SpriteInfo
    {
        public SpriteInfo(SpriteSheet spriteSheet, float scale, float yOffset)
        {
            SpriteSheet = spriteSheet;
            Scale = scale;
            YOffset = yOffset;
        }

        public SpriteSheet SpriteSheet
        {
            get; private set;
        }

        public float Scale
        {
            get; private set;
        }

        public float YOffset
        {
            get; private set;
        }
    }
}
