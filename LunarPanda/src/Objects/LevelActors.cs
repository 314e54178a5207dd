/*
 * Base for a level's group of moving actors. Initialize supplies the graphics manager and
 * LoadContent the textures and background size; Reset then refills the actor list from each
 * level's data, after which Update and Draw walk every actor in list order. m_actors is left for
 * subclasses to create, and HasActiveActors, Update, Draw and OnExit all read it.
 */
namespace LunarPanda.Objects {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GameLibrary;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MyDataTypes;

    public abstract class LevelActors {
        public enum ZOrdering {
            BehindMoons,
            InFrontOfMoons,
            FrontMost
        }

        private readonly GameBackground m_background;
        /// <summary>
        /// Groups draw in front of the moons unless a subclass sets another order.
        /// </summary>
        private ZOrdering m_zOrder = ZOrdering.InFrontOfMoons;

        protected readonly Random m_random = new Random();
        protected List<LevelActor> m_actors;
        protected int m_backgroundWidth;
        protected int m_backgroundHeight;
        protected GraphicsDeviceManager m_graphics;

        public ZOrdering ZOrder {
            get { return m_zOrder; }
            protected set { m_zOrder = value; }
        }

        public bool HasActiveActors {
            get {
                return m_actors.Any();
            }
        }

        protected LevelActors(GameBackground background) {
            m_background = background;
        }

        public void Initialize(GraphicsDeviceManager graphics) {
            m_graphics = graphics;
        }

        protected abstract void LoadTextures();

        public void LoadContent() {
            LoadTextures();
            m_backgroundWidth = m_background.Width;
            m_backgroundHeight = m_background.Height;
        }

        public void Update(GameTime gameTime, Panda mrPanda, int backgroundScroll) {
            foreach (var actor in m_actors) {
                // Each actor is given the panda's current sprite and the background scroll offset.
                actor.Update(gameTime, mrPanda.CurrentSprite, backgroundScroll);
            }
        }

        public abstract bool CollidesWith(Sprite sprite, out LevelActor actor);

        public virtual void Draw(SpriteBatch spriteBatch) {
            foreach (var actor in m_actors) {
                actor.Draw(spriteBatch);
            }
        }

        public abstract void Reset(LevelData levelData);

        /// <summary>
        /// Use to clean up resources or references
        /// </summary>
        public virtual void OnExit() {
            m_actors.Clear();
        }

        /// <summary>
        /// use to pause sound effects or whatever...
        /// </summary>
        public virtual void OnGamePause() {
        }

        /// <summary>
        /// Use to resume sound effects or whatever...
        /// </summary>
        public virtual void OnGameResume() {
        }

        /// <summary>
        /// By default any collision reports death and never the finale; subclasses override this to
        /// change either outcome.
        /// </summary>
        public virtual void OnCollision(LevelActor actor, GameStats gameStats, LevelData levelData, out bool dead, out bool finale) {
            dead = true;
            finale = false;
        }

        public IEnumerable<ILandingTarget> LandingTargets{
            // Filters lazily, so the result reflects the actor list at the time it is enumerated,
            // not when the property is read.
            get { return m_actors.OfType<ILandingTarget>(); }
        }
    }
}
