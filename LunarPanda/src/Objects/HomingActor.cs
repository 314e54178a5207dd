/*
 * Base for actors that steer straight at the panda sprite at a fixed speed, working out the
 * direction again on every update.
 */
using GameLibrary;
using Microsoft.Xna.Framework;

namespace LunarPanda.Objects
{
    public class HomingActor : LevelActor
    {
        protected readonly float m_speed;

        protected HomingActor(Sprite sprite, float speed, GraphicsDeviceManager graphics)
            : base(graphics, sprite)
        {
            m_speed = speed;
        }

        protected override void UpdateVelocity(GameTime gameTime, Sprite mrPandaSprite)
        {
            // The Y difference is reversed because sprite positions grow downward while world
            // velocity grows upward.
            var vector = new Vector2(
                mrPandaSprite.Position.X - Sprite.Position.X,
                Sprite.Position.Y - mrPandaSprite.Position.Y);

            vector.Normalize();

            Velocity = vector * m_speed;
        }
    }
}
