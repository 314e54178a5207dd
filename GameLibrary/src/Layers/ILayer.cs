/*
 * Defines a layer: a game object and draw area with render target, parent and self-rendering.
 */
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.UI;

namespace GameLibrary.Layers
{
    public interface ILayer : IGameObject, IUpdatable, IZone, IDrawArea
    {
        RenderTarget2D ActiveTarget { get; }
        ILayer Parent { get; set; }
        void RenderSelf(SpriteBatch spriteBatch);
    }

}
