/*
 * Moves a sprite through world space, where Y grows upward, and maps it to screen rows with the
 * background scroll on each update. Update applies Velocity, and hooks let subclasses change the
 * velocity and the drawn position. An actor that leaves one side reappears on the other,
 * optionally hidden and frozen for TimeToRespawnMs. The first Update skips both hooks, so the
 * actor moves once with the velocity it was given before any steering starts.
 */
using System;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Objects
{
    public class LevelActor
    {
        private readonly GraphicsDeviceManager m_graphics;

        /// <summary>
        /// Stays true until the first Update finishes.
        /// </summary>
        private bool m_firstCall;

        /// <summary>
        /// Not null while the actor waits offscreen to respawn; Draw skips the actor during that
        /// time.
        /// </summary>
        private CountdownTimer m_respawnTimer;

        public Vector2 WorldPosition
        {
            get; set;
        }

        public Vector2 Velocity
        {
            get; set;
        }

        public float RotationalVelocity
        {
            private get; set;
        }

        public Sprite Sprite
        {
            get;
            private set;
        }

        public bool CanHit
        {
            get; set;
        }

        public int TimeToRespawnMs
        {
            get; set;
        }

        public LevelActor(GraphicsDeviceManager graphics, Sprite sprite)
        {
            Sprite = sprite;
            m_graphics = graphics;

            Velocity = Vector2.Zero;
            m_firstCall = true;
        }

        public virtual void Update(GameTime gameTime, Sprite mrPandaSprite, int backgroundScroll)
        {
            if (!m_firstCall)
            {
                UpdateVelocity(gameTime, mrPandaSprite);
            }

            Sprite.Animator.Update(gameTime);


            var deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            var updatedWorldPosition = WorldPosition + deltaTime * Velocity;

            Vector2 positionAdjust;
            if (!m_firstCall)
            {
                GetPositionAdjust(gameTime, out positionAdjust);
            }
            else
            {
                positionAdjust = Vector2.Zero;
            }

            // While the timer runs, the world position is left untouched, so the actor stays
            // parked at its respawn spot.
            if (m_respawnTimer != null && !m_respawnTimer.Finished(gameTime))
            {
                positionAdjust = Vector2.Zero;
            }
            else
            {
                // An actor wraps only once its whole width is past the edge it is moving toward;
                // only X changes and Y keeps its value.
                if (Velocity.X < 0 && updatedWorldPosition.X < -Sprite.ActualWidth)
                {
                    SetRespawnPosition(Velocity.X, ref updatedWorldPosition);
                    StartRespawnTimer(gameTime);
                }
                else if (Velocity.X > 0 && updatedWorldPosition.X > m_graphics.PreferredBackBufferWidth + Sprite.ActualWidth)
                {
                    SetRespawnPosition(Velocity.X, ref updatedWorldPosition);
                    StartRespawnTimer(gameTime);
                }

                WorldPosition = updatedWorldPosition;
            }

            Sprite.Radians += RotationalVelocity * deltaTime;
            Sprite.Position = MapWorldToScreen(WorldPosition + positionAdjust, backgroundScroll);
            Sprite.CenterOrigin();

            m_firstCall = false;
        }

        protected virtual void SetRespawnPosition(float velocityX, ref Vector2 newPosition)
        {
            if (velocityX < 0)
            {
                newPosition.X = m_graphics.PreferredBackBufferWidth + Sprite.ActualWidth;
            }
            else
            {
                newPosition.X = -Sprite.ActualWidth;
            }
        }

        private void StartRespawnTimer(GameTime gameTime)
        {
            // A delay of zero or less wraps the actor with no hidden pause.
            if (TimeToRespawnMs > 0)
            {
                m_respawnTimer = new CountdownTimer(TimeToRespawnMs);
                // The completion handler clears the timer, which makes the actor visible and able
                // to move again.
                m_respawnTimer.Complete += delegate(object sender, EventArgs args) { m_respawnTimer = null; };
                m_respawnTimer.Start(gameTime);
            }
            else
            {
                m_respawnTimer = null;
            }
        }

        /// <summary>
        /// The default adds no offset. The adjustment shifts only the drawn position and never
        /// changes WorldPosition.
        /// </summary>
        protected virtual void GetPositionAdjust(GameTime gameTime, out Vector2 delta)
        {
            delta = Vector2.Zero;
        }

        private Vector2 MapWorldToScreen(Vector2 world, int backgroundScroll)
        {
            // E.g. on a 720-pixel screen, world Y 100 with no scroll maps to row 620.
            return new Vector2(world.X, m_graphics.PreferredBackBufferHeight - world.Y + backgroundScroll);
        }

        protected virtual void UpdateVelocity(GameTime gameTime, Sprite mrPandaSprite)
        {
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (m_respawnTimer != null)
                return;

            spriteBatch.Draw(Sprite, Color.White);
        }
    }
}
