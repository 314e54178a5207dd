using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Layers
{
    /// <summary>
    /// What a game object or grid cell draws behind itself, over the area it is given.
    /// </summary>
    public abstract class Background
    {
        public virtual void Update(GameTime gameTime)
        {
        }

        public abstract void Draw(SpriteBatch spriteBatch, int x, int y, int width, int height);
    }
}
