/*
 * Wraps a ready-made Effect so it can be applied as a layer effect.
 */
namespace GameLibrary.Layers
{
using Microsoft.Xna.Framework.Graphics;

  public class SimpleEffect : GpuLayerEffect
  {
    public SimpleEffect(Effect effect)
    {
      Effect = effect;
    }
  }
}
