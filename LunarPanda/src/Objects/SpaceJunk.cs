/*
 * Scatters a few randomly chosen pieces of drifting space junk over the background; they rotate
 * and move but never collide. LoadTextures loads the four garbage textures once, and each Reset
 * discards the old pieces and builds a new random set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary;
using MyDataTypes;

namespace LunarPanda.Objects {

    public class SpaceJunk : LevelActors {

        public SpaceJunk(GameBackground background)
            : base(background) {
            m_actors = new List<LevelActor>();
        }

        private List<Texture2D> Textures { get; set; }

        protected override void LoadTextures() {
            ResourceManager resourceManager = TheGame.Instance.ResourceManager;

            // use a list because we will randomize the selection of each junk item's sprite
            Textures = new List<Texture2D>(4) {
                resourceManager.Load<Texture2D>("SpaceJunk/garbage1"),
                resourceManager.Load<Texture2D>("SpaceJunk/garbage2"),
                resourceManager.Load<Texture2D>("SpaceJunk/garbage3"),
                resourceManager.Load<Texture2D>("SpaceJunk/garbage4")
            };
        }

        public override bool CollidesWith(Sprite sprite, out LevelActor actor) {
            actor = null;
            return false;
        }

        public override void Reset(LevelData levelData) {
            m_actors.Clear();

            // Between 1 and 5 pieces, as Next excludes its upper bound. Each piece gets a scale of
            // 0.05 to 0.09.
            int actorCount = m_random.Next(1, 6);
            for (int i = 0; i < actorCount; ++i) {
                var sprite = new Sprite(Textures[m_random.Next(0, Textures.Count)], 0) {
                    Scale = m_random.Next(5, 10) / 100f
                };
                sprite.CenterOrigin();

                // Raw components run from -100 to 99 horizontally and from -40 to 39 vertically
                // before normalising.
                Vector2 velocity = new Vector2(m_random.Next(-100, 100), m_random.Next(-40, 40));
                // Normalising then scaling gives a speed of 5 to 14 whatever the direction; a zero
                // vector from the draw has no direction and leaves the item still.
                if (velocity != Vector2.Zero) velocity.Normalize();
                velocity *= m_random.Next(5, 15);

                // Rotation is 1 to 3 hundredths of a turn converted to radians, so 2 gives 0.02 ×
                // 2π ≈ 0.126. The position is anywhere on the background.
                var actor = new LevelActor(m_graphics, sprite) {
                    Velocity = velocity,
                    RotationalVelocity = (float)(m_random.Next(1, 4) / 100f * 2f * System.Math.PI),
                    WorldPosition = new Vector2(m_random.Next(0, m_backgroundWidth), m_random.Next(0, m_backgroundHeight))
                };
                m_actors.Add(actor);
            }
        }
    }
}
