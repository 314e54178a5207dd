/*
 * Debug overlay that prints frames per second and garbage collection counts per generation. Frames
 * are counted in DrawImpl and turned into a rate in Update about every half second.
 */
namespace GameLibrary.Layers
{
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

  public class RuntimeStatsLayer : Layer
  {
    private readonly SpriteFont m_font;

    private Stopwatch m_stopwatch;
    private int m_frameCount;

    public RuntimeStatsLayer(GraphicsDevice graphicsDevice, int width, int height, SpriteFont font) : base(graphicsDevice, width, height)
    {
      m_font = font;
    }

    public override void Update(GameTime gameTime)
    {
      if (!IsUpdateable)
      {
        return;
      }

      base.Update(gameTime);

      if (m_stopwatch == null)
      {
        // Started on the first update, so the first interval begins when updating begins.
        m_stopwatch = Stopwatch.StartNew();
      }
      
      // Update FPS every half a second.
      if (m_stopwatch.ElapsedMilliseconds >= 500)
      {
        // Example: 31 draws in 520 ms give 31 / 0.52 = 59.6, truncated to 59.
        Fps = (int)(m_frameCount / (m_stopwatch.ElapsedMilliseconds / 1000f));
        m_stopwatch.Restart();
        m_frameCount = 0;
      }
    }

    private int Fps { get; set; }

    protected override void DrawImpl(SpriteBatch spriteBatch)
    {
      ++m_frameCount;

      // Collection counts are totals since the process started, not per interval.
      var message = String.Format("{0} FPS\n{1} GC Gen 0\n{2} GC Gen 1\n{3} GC Gen 2", Fps, GC.CollectionCount(0), GC.CollectionCount(1), GC.CollectionCount(2));

      spriteBatch.Begin();
      spriteBatch.DrawString(m_font, message, Vector2.Zero, Color.Yellow);
      spriteBatch.End();
    }
  }
}
