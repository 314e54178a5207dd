/*
 * Wraps the transparency display shader. SetParameters converts GridSize, a cell size in pixels
 * with a default of 10, into segment counts over the source texture before each use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.Layers
{
    public class ShowTransparencyEffect : SimpleEffect
    {
        /// <param name="content">Global effect factory</param>
        public ShowTransparencyEffect(ContentManager content) : base(content.Load<Effect>("FX/showTransparency"))
        {
            GridSize = 10;
        }

        public int GridSize { get; set; }

        public override void SetParameters(Texture2D source)
        {
            base.SetParameters(source);
            // Example: a 200-by-105 source gives 20 segments across and 10 down, because the int
            // cast truncates 10.5.
            Effect.Parameters["SegmentsPerXAxis"].SetValue((int)(1f * source.Width / GridSize));
            Effect.Parameters["SegmentsPerYAxis"].SetValue((int)(1f * source.Height / GridSize));
        }
    }
}
