/*
 * Provides a single decorative shooting star per level that never collides with anything. Reset
 * builds one ShootingStarActor that shares the collection's random source. The actor chooses a
 * direction, an off-screen start and a respawn delay, and rerolls all three whenever the base
 * class asks it for a respawn position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary;
using MyDataTypes;

namespace LunarPanda.Objects {

    public class ShootingStars : LevelActors {

        private Texture2D m_texture;

        public ShootingStars(GameBackground background)
            : base(background) {
            m_actors = new List<LevelActor>();
            ZOrder = ZOrdering.BehindMoons;
        }

        protected override void LoadTextures() {
            ResourceManager resourceManager = TheGame.Instance.ResourceManager;
            m_texture = resourceManager.Load<Texture2D>("SpaceJunk/ShootingStar");
        }

        public override bool CollidesWith(Sprite sprite, out LevelActor actor) {
            actor = null;
            return false;
        }

        public override void Reset(LevelData levelData) {
            m_actors.Clear();

            var sprite = new Sprite(m_texture, 0) {
                Scale = 0.3f
            };

            var actor = new ShootingStarActor(m_graphics, sprite, m_random, m_backgroundHeight, m_graphics.PreferredBackBufferWidth);
            {
                actor.Reset();
            }
            
            m_actors.Add(actor);
        }

        /// <summary>
        /// Picks a horizontal component of ±100 and a vertical one from -40 to 39, normalises, then
        /// scales to a speed of 1800 to 2499, so the path stays within about 22 degrees of
        /// horizontal. When findRight is true the X component is -100 and π is added to the angle.
        /// With Y 20 the angle is atan(20 / -100) ≈ -0.197, then 2.944, stored negated as the
        /// sprite's rotation.
        /// </summary>
        private static Vector2 GetInitialVelocity(Sprite sprite, Random random) {

            var findRight = random.Next(0, 2) == 0;
            int direction = findRight ? -100 : 100;
            Vector2 velocity = new Vector2(direction, random.Next(-40, 40));
            velocity.Normalize();

            float angle = (float)Math.Atan(velocity.Y/velocity.X);
            velocity *= random.Next(1800, 2500);

            if (findRight) {
                angle += (float)Math.PI;
            }
            sprite.Radians = -angle;

            return velocity;
        }

        private class ShootingStarActor : LevelActor {
            private readonly Random m_random;
            private readonly int m_backgroundHeight;
            private readonly int m_preferredBackBufferWidth;

            public ShootingStarActor(GraphicsDeviceManager graphics, Sprite sprite, Random random, int backgroundHeight, int preferredBackBufferWidth) : base(graphics, sprite) {
                m_random = random;
                m_backgroundHeight = backgroundHeight;
                m_preferredBackBufferWidth = preferredBackBufferWidth;
            }

            /// <summary>
            /// Ignores the velocity argument and rerolls velocity, start position and delay, then
            /// hands back the new position.
            /// </summary>
            protected override void SetRespawnPosition(float velocityX, ref Vector2 newPosition) {
                // put me somewhere off the screen
                Reset();

                newPosition = WorldPosition;
            }

            /// <summary>
            /// Starts just past the edge the star moves away from, at a random row of the
            /// background. A rightward star starts at minus one sprite width, a leftward one half a
            /// sprite width past the right edge. The delay is 0 to 9 whole seconds.
            /// </summary>
            public void Reset() {
                Velocity = GetInitialVelocity(Sprite, m_random);

                int x;
                if (Velocity.X > 0) {
                    x = -Sprite.Width;
                } else {
                    x = (int)(m_preferredBackBufferWidth + (Sprite.ActualWidth / 2f));
                }

                WorldPosition = new Vector2(x, m_random.Next(0, m_backgroundHeight));
                TimeToRespawnMs = m_random.Next(0, 10) * 1000;
            }
        }
    }
}
