using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Layers;

namespace GameLibrary.UI
{
    /// <summary>
    /// The root GameObject interface.
    /// </summary>
    public interface IGameObject : IUpdatable, IZone
    {
        Background Background { get; set; }
        bool IsVisible { get; }
        string Name { get; set; }
        object UserData { get; set; }
        /// <summary>
        /// The overload with offsets draws at the given pixel offsets, which lets a parent place a
        /// child in its own coordinates.
        /// </summary>
        void Draw(SpriteBatch spriteBatch);
        void Draw(SpriteBatch spriteBatch, int xOffset, int yOffset);
    }
    
    public interface IUpdatable
    {
        /// <summary>
        /// Whether Update should be called on this object.
        /// </summary>
        bool IsUpdateable { get; }

        void Update(GameTime gameTime);
    }

    public interface IZone
    {
        /// <summary>
        ///  The distance of the left edge of the item from the left edge of its parent, in pixels.
        /// </summary>
        float Left { get; set; }

        /// <summary>
        /// The distance of the top edge of the item from the top edge of its parent, in pixels.
        /// </summary>
        float Top { get; set; }

        /// <summary>
        /// The Width of the GameObject.  This should be its total, full width.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// The Height of the GameObject. This should be its total, full height.
        /// </summary>
        int Height { get; }

    }

    /// <summary>
    /// Bounds and the MapToRoot methods convert between this area's coordinates and the root's
    /// coordinates.
    /// </summary>
    public interface IDrawArea : IDisposable
    {
        Rectangle Bounds { get; }
        Rectangle ActualBounds { get; }

        Point MapToRoot(Point pt);
        Rectangle MapToRoot(Rectangle rect);
    }
}
