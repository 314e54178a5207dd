/*
 * Builds each level's fixed objects, its planet junk and floating islands, as frontmost level
 * actors. LoadTextures loads every item asset of every level up front, so Reset can fetch textures
 * with Get. Reset then rebuilds the actor list for one level. Only actors marked hittable are
 * collision-tested, and hitting a FinaleActor reports the finale instead of the base collision
 * outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary;
using MyDataTypes;

namespace LunarPanda.Objects {
    public class PlanetJunk : LevelActors {

        public PlanetJunk(GameBackground background)
            : base(background) {
            m_actors = new List<LevelActor>();
            ZOrder = ZOrdering.FrontMost;
        }

        protected override void LoadTextures() {
            ResourceManager resourceManager = TheGame.Instance.ResourceManager;

            foreach (LevelData level in TheGame.Instance.Levels) {
                foreach (var planetJunk in GetAllItems(level)) {
                    resourceManager.Load<Texture2D>(planetJunk.Asset);
                }
            }
        }

        /// <summary>
        /// Treats a missing item list as empty and merges in the floating islands. Union also drops
        /// any entry equal to one already present.
        /// </summary>
        private static IList<LevelData.PlanetJunk> GetAllItems(LevelData levelData) {
            var items = levelData.PlanetJunkItems ?? Enumerable.Empty<LevelData.PlanetJunk>();

            // add embedded floating islands if they exist
            if (levelData.FloatingIslands != null) {
                items = items.Union(levelData.FloatingIslands);
            }

            return items.ToList();
        }

        /// <summary>
        /// Returns the first hittable actor, in list order, whose sprite overlaps the given one.
        /// </summary>
        public override bool CollidesWith(Sprite sprite, out LevelActor actor) {
            foreach (LevelActor planetItem in m_actors) {
                if (!planetItem.CanHit) {
                    continue;
                }
                if (sprite.CollidesWith(planetItem.Sprite)) {
                    actor = planetItem;
                    return true;
                }
            }
            actor = null;
            return false;
        }

        /// <summary>
        /// A finale hit is never fatal and bypasses the base handling.
        /// </summary>
        public override void OnCollision(LevelActor actor, GameStats gameStats, LevelData levelData, out bool dead, out bool finale) {
            if (actor is FinaleActor) {
                dead = false;
                finale = true;
            } else {
                base.OnCollision(actor, gameStats, levelData, out dead, out finale);
            }
        }

        public override void Reset(LevelData levelData) {
            m_actors.Clear();

            var items = GetAllItems(levelData);
            // The list is cleared first, so a level without items keeps no actors from the
            // previous one.
            if (items.Count == 0) {
                return;
            }

            ResourceManager resourceManager = TheGame.Instance.ResourceManager;

            foreach (var item in items) {
                var sprite = new Sprite(resourceManager.Get<Texture2D>(item.Asset), 0) {
                    Scale = item.Scale
                };
                sprite.CenterOrigin();

                LevelActor actor;
                // The finale flag outranks the island check, so a finale island becomes a
                // FinaleActor, not a landable one.
                if (!item.GrandFinale) {
                    actor = (item is LevelData.FloatingIsland)
                        ? new LandableLevelActor(m_graphics, sprite)
                        : new LevelActor(m_graphics, sprite);
                } else {
                    actor = new FinaleActor(m_graphics, sprite);
                }

                actor.CanHit = item.CanHit;
                actor.RotationalVelocity = 0f;
                // Item positions are screen fractions with Y from the top: on a 1280 × 720 screen,
                // (0.5, 0.25) becomes world (640, 540).
                actor.WorldPosition = new Vector2(item.Position.X * m_graphics.PreferredBackBufferWidth, (1f - item.Position.Y) * m_graphics.PreferredBackBufferHeight);
                // Collision data is only prepared for actors that can be hit.
                if (actor.CanHit) {
                    sprite.PreGenerateCollisionData();
                }
                m_actors.Add(actor);
            }
        }
    }

    /// <summary>
    /// When hit by this item, the game ends
    /// </summary>
    public class FinaleActor : LevelActor {
        public FinaleActor(GraphicsDeviceManager graphics, Sprite sprite) : base(graphics, sprite) {}
    }
}
