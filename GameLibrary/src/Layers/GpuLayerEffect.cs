/*
 * Runs a layer effect on the GPU: the shader is given the image size, and the source texture is
 * drawn through it with a sprite batch.
 */
namespace GameLibrary.Layers
{
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

  public abstract class GpuLayerEffect : ILayerEffect
  {
    protected Effect Effect { get; set; } 

    public virtual void SetParameters(Texture2D source)
    {
      EffectParameter p = this.Effect.Parameters["ImageWidth"];
      // A shader that declares no such parameter gives a null lookup, so the value is skipped.
      if (p != null) { p.SetValue(source.Width); }
      p = this.Effect.Parameters["ImageHeight"];
      if (p != null) { p.SetValue(source.Height); }
    }

    public void Apply(SpriteBatch spriteBatch, Texture2D source, Texture2D destination)
    {
      spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null,  this.Effect); 
      spriteBatch.Draw(source, Vector2.Zero, Color.White);
      spriteBatch.End();
    }
  }
}
