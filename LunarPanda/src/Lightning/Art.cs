/*
 * Loads and holds the two textures every lightning line is drawn with; Load must run before any
 * bolt is drawn, since both properties stay null until then.
 */
namespace LunarPanda.Lightning {
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    internal static class Art {
        public static Texture2D LightningSegment { get; private set; }
        public static Texture2D HalfCircle { get; private set; }

        public static void Load(ContentManager content) {
            LightningSegment = content.Load<Texture2D>("Lightning/Lightning Segment");
            HalfCircle = content.Load<Texture2D>("Lightning/Half Circle");
        }
    }
}
