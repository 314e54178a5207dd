/*
 * A layer that holds child layers, places them by alignment when they are added, updates them, and
 * composites each visible child's active target at its Left and Top. Children returns a snapshot
 * list, so Update, drawing and Clear can add or remove children mid-loop without changing the
 * sequence being read. Removing a child also pops it from the focus manager and can dispose it.
 */
namespace GameLibrary.Layers
{
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class Layers : Layer
  {
    private readonly List<ILayer> m_layers = new List<ILayer>();

    public Layers(GraphicsDevice graphicsDevice, int width, int height) : 
      base(graphicsDevice, width, height)
    {
    }

    public IEnumerable<ILayer> Children
    {
      get { return m_layers.ToList(); } // Operate on a copy.
    }

    protected override void RenderChildLayers(SpriteBatch spriteBatch)
    {
      foreach (ILayer layer in this.Children.Where(layer => layer.IsVisible))
      {
        layer.Draw(spriteBatch);
      }
    }

    protected override void DrawImpl(SpriteBatch spriteBatch)
    {
      // Visible children are collected first, so an empty set skips the Begin/End pair entirely.
      var activeChildren = Children.Where(layer => layer.IsVisible).ToList();
      if (!activeChildren.Any())
        return;

      spriteBatch.Begin();
      foreach (var layer in activeChildren)
      {
        spriteBatch.Draw(layer.ActiveTarget, new Vector2(layer.Left, layer.Top), Color.White);
      }
      spriteBatch.End();
    }

    public override void Update(GameTime gameTime)
    {
      if (!IsUpdateable)
      {
        return;
      }

      foreach (var layer in Children.ToList()) // Operate on a copy.
      {
        layer.Update(gameTime);
      }

      // The base update runs only after every child has updated.
      base.Update(gameTime);
    }

    public void Add(ILayer layer, Alignment alignment = Alignment.TopLeft)
    {
      // Set the parent-child relationship.
      layer.Parent = this;
      // Horizontal placement comes first. The right and centred cases then jump to the outer
      // TopLeft label, which re-enters the inner switch with the same alignment to place the child
      // vertically and add it. Example: in 800x600 with a 200x100 child, BottomRight sets Left
      // 600, then Top 500; Center gives 300 and 250. TopLeft keeps the child's existing Left and
      // Top.
      switch (alignment)
      {
        case (Alignment.Left):
        case (Alignment.TopLeft):
        case (Alignment.BottomLeft):
        {
          switch (alignment)
          {
            case (Alignment.Bottom):
            case (Alignment.BottomLeft):
            case (Alignment.BottomRight):
            {
              layer.Top = this.Height - layer.Height;
              goto case (Alignment.TopLeft);
            }

            case (Alignment.Right):
            case (Alignment.Left):
            case (Alignment.Center):
            {
              layer.Top = (this.Height - layer.Height) / 2;
              goto case (Alignment.TopLeft);
            }

            case (Alignment.TopLeft):
            case (Alignment.Top):
            case (Alignment.TopRight):
            {
              m_layers.Add(layer);
              break;
            }

            default:
              throw new ArgumentOutOfRangeException("alignment");
          }
          break;
        }
          
        case (Alignment.TopRight):
        case (Alignment.Right):
        case (Alignment.BottomRight):
        {
          layer.Left = this.Width - layer.Width;
          goto case (Alignment.TopLeft);
        }

        case (Alignment.Top):
        case (Alignment.Bottom):
        case (Alignment.Center):
        {
          layer.Left = (this.Width - layer.Width) / 2;
          goto case (Alignment.TopLeft);
        }

        default:
          throw new ArgumentOutOfRangeException("alignment");
      }
    }

    public virtual void Remove(ILayer layer, bool dispose = false)
    {
      FocusManager.Instance.Pop(layer);
      m_layers.Remove(layer);
      if (dispose)
        layer.Dispose();
    }

    public virtual void Clear(bool dispose = false)
    {
      foreach (ILayer layer in Children) // Operate on a copy.
      {
        Remove(layer, dispose);
      }
    }


  }
}
