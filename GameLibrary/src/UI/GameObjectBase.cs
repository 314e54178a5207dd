/*
 * Holds the position, size, background, visibility and update flag that game objects share; Update
 * and Draw do nothing until overridden. The offset-free Draw forwards to the offset overload at
 * (0, 0), so subclasses need to override only that one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Layers;

namespace GameLibrary.UI {
    public abstract class GameObjectBase : IGameObject, IUpdatable, IZone
    {
        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public virtual Background Background { get; set; }
        public bool IsUpdateable { get; set; }
        public virtual bool IsVisible { get; set; }
        public object UserData { get; set; }

        public virtual void Update(GameTime gameTime) {
        }

        public void Draw(SpriteBatch spriteBatch) {
            Draw(spriteBatch, 0, 0);
        }

        public virtual void Draw(SpriteBatch spriteBatch, int xOffset, int yOffset) {
        }
    }
}
