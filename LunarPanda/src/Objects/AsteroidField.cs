/*
 * Turns a level's asteroid entries into spinning, drifting sprites with random size, start frame
 * and spin, filling unset speed and direction with random values. Collision checks report the
 * first asteroid, in list order, whose sprite touches the given sprite.
 */
namespace LunarPanda.Objects {
    using System.Collections.Generic;
    using GameLibrary;
    using Microsoft.Xna.Framework;
    using MyDataTypes;

    public class AsteroidField : LevelActors {
        private SpriteSheet m_spriteSheet;

        public AsteroidField(GameBackground background) : base(background) {
            m_actors = new List<LevelActor>();
        }

        protected override void LoadTextures() {
            m_spriteSheet = new SpriteSheet(TheGame.Instance.ResourceManager, "AsteroidSheet");
        }

        public override bool CollidesWith(Sprite sprite, out LevelActor actor) {
            foreach (var a in m_actors) {
                if (a.Sprite.CollidesWith(sprite)) {
                    actor = a;
                    return true;
                }
            }
            actor = null;
            return false;
        }

        public override void Reset(LevelData levelData) {
            m_actors.Clear();
            if (levelData.Asteroids == null) return;
            foreach (var asteroid in levelData.Asteroids) {
                // Scale is 0.5 to 0.99, since the upper bound of Next is exclusive.
                var sprite = new Sprite(m_spriteSheet) {Scale = m_random.Next(50, 100)/100f};
                // Any frame, the last included, can be the start frame.
                sprite.Animator.Frame = m_random.Next(0, sprite.Animator.FrameCount);
                sprite.CenterOrigin();
                sprite.PreGenerateCollisionData();
                // A speed below 0.01 counts as unset and becomes 0.3 to 29.7, from 1 to 99
                // hundredths times 30.
                var speed = asteroid.Speed < 0.01 ? m_random.Next(1, 100)/100f*30f : asteroid.Speed;
                // Random X lies in [-1, 0.99) but Y only in [-0.25, 0.2475), so picked directions
                // lean horizontal before normalizing.
                var direction = asteroid.Direction == Vector2.Zero
                                    ? new Vector2(m_random.Next(-100, 100)/100f, m_random.Next(-100, 100)/400f)
                                    : asteroid.Direction;
                // A random pick of (0, 0) has no direction to normalize and leaves the asteroid still.
                if (direction != Vector2.Zero) direction.Normalize();
                // Position holds screen fractions with Y measured from the bottom, so (0.5, 0.25)
                // on a 1280 by 720 buffer lands at (640, 540); spin ranges about -0.33 to 0.33.
                var actor = new LevelActor(m_graphics, sprite) {
                    RotationalVelocity = m_random.Next(-100, 100)/300f,
                    WorldPosition = new Vector2(asteroid.Position.X*m_graphics.PreferredBackBufferWidth, (1 - asteroid.Position.Y)*m_graphics.PreferredBackBufferHeight),
                    Velocity = direction*speed
                };
                m_actors.Add(actor);
            }
        }
    }
}
