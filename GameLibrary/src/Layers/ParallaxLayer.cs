namespace GameLibrary.Layers
{
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

  /// <summary>
  /// A layer implementation that modifies the children's offset depending
  /// on how much movement factor they have.
  /// For example: if a child has 50% movement and it's parent layer moved
  /// 200px, the child will move by 100px and it's parents offset will be
  /// reverted by 100px.
  /// </summary>
  public class ParallaxLayer : Layers
  {
    private readonly List<LayerInfo> m_layerInfos = new List<LayerInfo>();

    public ParallaxLayer(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice, width, height)
    {
    }

    private class LayerInfo
    {
      public ILayer Layer { get; private set; }
      public float MovementFactor { get; private set; }

      public LayerInfo(ILayer layer, float movementFactor)
      {
        Layer = layer;
        MovementFactor = movementFactor;
      }
    }

    /// <summary>
    /// Adds a layer that will move __at most__ movementFactor percent of what this layer moved.
    /// </summary>
    public void Add(ILayer layer, float movementFactor)
    {
      // Parallax children always start top-left, since Update overwrites their position anyway.
      base.Add(layer, Alignment.TopLeft);
      m_layerInfos.Add(new LayerInfo(layer, movementFactor));
    }

    public override void Remove(ILayer layer, bool dispose = false)
    {
      // First throws if the layer was not added through the factor overload.
      base.Remove(layer, dispose);
      m_layerInfos.Remove(m_layerInfos.First(o => o.Layer == layer));
    }

    public override void Clear(bool dispose = false)
    {
      base.Clear(dispose);
      m_layerInfos.Clear();
    }

    public override void Update(GameTime gameTime)
    {
      if (!IsUpdateable)
      {
        return;
      }

      base.Update(gameTime);

      foreach (var info in m_layerInfos)
      {
        // Children are drawn inside this layer, so they take back the part of its offset they do
        // not follow. Example: Left 200 and factor 0.5 give -100, which puts the child at 100.
        info.Layer.Left = Left * (info.MovementFactor - 1);
        info.Layer.Top = Top * (info.MovementFactor - 1);
      }
    }
  }
}
