/*
 * Base for timed overlays that update and draw themselves and that subclasses mark finished
 * through IsComplete.
 */
namespace LunarPanda.Objects {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public abstract class AnimatedAdorner {
        public bool IsComplete { get; set; }
        public abstract void Update(GameTime gameTime);
        public abstract void Draw(SpriteBatch spriteBatch);
    }
}
