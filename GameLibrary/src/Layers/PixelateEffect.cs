/*
 * Wraps the pixelate shader. Before each use, SetParameters turns the GridSize cell size in pixels
 * into segment counts across the source texture's width and height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.Layers
{
    public class PixelateEffect : SimpleEffect
    {
        /// <param name="content">Global effect factory</param>
        public PixelateEffect(ContentManager content) : base(content.Load<Effect>("FX/pixelate"))
        {
            GridSize = 20;
        }

        public int GridSize { get; set; }

        public override void SetParameters(Texture2D source)
        {
            base.SetParameters(source);
            // Example: a 640-pixel-wide source with GridSize 20 gives 32 segments, and the int
            // cast truncates, so a width of 650 also gives 32.
            Effect.Parameters["SegmentsPerXAxis"].SetValue((int)(1f * source.Width / GridSize));
            Effect.Parameters["SegmentsPerYAxis"].SetValue((int)(1f * source.Height / GridSize));
        }
    }
}
