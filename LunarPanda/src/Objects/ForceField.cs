/*
 * Turns each level force field into a pair of animated lightning actors that move sideways
 * together with a gap between them and wrap around the screen. Draw switches to additive blending.
 * A looping sound starts when a level has any field and is stopped and restarted on pause and
 * resume.
 */
namespace LunarPanda.Objects {
    using GameLibrary;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MyDataTypes;

    public class ForceField : LevelActors {
        private SpriteSheet m_spriteSheet;
        private readonly ISound m_sfx;
        /// <summary>
        /// Keeps each field's two actors together; it is cleared with the actor list on every
        /// reset.
        /// </summary>
        private readonly System.Collections.Generic.List<Pair<ForceFieldActor, ForceFieldActor>> m_actorPairs = new System.Collections.Generic.List<Pair<ForceFieldActor, ForceFieldActor>>();

        public ForceField(GameBackground background, IAudio audio) : base(background) {
            m_actors = new System.Collections.Generic.List<LevelActor>();
            m_sfx = audio.Request("forcefield");
        }

        protected override void LoadTextures() {
            m_spriteSheet = new SpriteSheet(TheGame.Instance.ResourceManager, "Lightning/LightningSheet");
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
            m_actorPairs.Clear();
            if (levelData.ForceFields == null) return;
            foreach (var forceField in levelData.ForceFields) {
                // StartX is a fraction of screen width, while Altitude is used as given; both
                // actors share one velocity, so the gap between them holds while they move.
                var x = forceField.StartX * m_graphics.PreferredBackBufferWidth;
                var velocity = new Vector2(forceField.InitialVelocity, 0);
                var spriteA = new Sprite(m_spriteSheet);
                spriteA.PreGenerateCollisionData();
                spriteA.Animator.FramesPerSecond = 8f;
                spriteA.Animator.Enabled = true;
                // A sits left of StartX by half its sprite width, and B sits right of it by Gap
                // plus half its actual width, leaving the opening between them.
                var actorAx = x - spriteA.Width/2f;
                var actorA = new ForceFieldActor(m_graphics, spriteA, forceField.Gap) {
                    WorldPosition = new Vector2(actorAx, forceField.Altitude),
                    Velocity = velocity
                };
                var spriteB = new Sprite(m_spriteSheet);
                spriteB.PreGenerateCollisionData();
                spriteB.Animator.FramesPerSecond = 8f;
                spriteB.Animator.Enabled = true;
                var actorB = new ForceFieldActor(m_graphics, spriteB, forceField.Gap) {
                    WorldPosition = new Vector2(x + forceField.Gap + spriteB.ActualWidth/2f, forceField.Altitude),
                    Velocity = velocity
                };
                m_actors.Add(actorA);
                m_actors.Add(actorB);
                m_actorPairs.Add(new Pair<ForceFieldActor, ForceFieldActor>(actorA, actorB));
            }
            // The looping sound plays only while the level has force fields; a stage switch stops
            // the one from an earlier level.
            if (HasActiveActors) m_sfx.Play(true);
        }

        /// <summary>
        /// The caller's batch must already be begun. It is ended and restarted with additive
        /// blending so overlapping lightning brightens, then reopened as Deferred with
        /// NonPremultiplied blending, so any other settings the caller used are not restored.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch) {
            // change spriteBatch to additive blending
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Texture, BlendState.Additive);
            // Draw additive sprite elements
            base.Draw(spriteBatch);

            // restore spriteBatch
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        }

        public override void OnGamePause() {
            m_sfx.Stop(true);
            base.OnGamePause();
        }

        public override void OnGameResume() {
            m_sfx.Play(true);
            base.OnGameResume();
        }

        private class ForceFieldActor : LevelActor {
            private readonly GraphicsDeviceManager m_graphics;
            private readonly int m_gap;

            public ForceFieldActor(GraphicsDeviceManager graphics, Sprite sprite, int gap) : base(graphics, sprite) {
                m_graphics = graphics;
                m_gap = gap;
            }

            /// <summary>
            /// No velocity change happens here. Moving right, once its left edge passes the
            /// screen's right side, the actor jumps back by twice the screen width plus twice the
            /// gap, e.g. 2760 pixels for a 1280-wide screen and a gap of 100. Moving left or
            /// standing still, it jumps forward by the same amount once its right edge is off the
            /// left side. Both actors of a pair shift by equal amounts, so their spacing survives
            /// the wrap.
            /// </summary>
            protected override void UpdateVelocity(GameTime gameTime, Sprite mrPandaSprite) {
                if (Velocity.X > 0) {
                    if (Sprite.ScreenBounds.Left >= m_graphics.PreferredBackBufferWidth) {
                        WorldPosition = new Vector2(WorldPosition.X - (m_graphics.PreferredBackBufferWidth*2 + m_gap*2), WorldPosition.Y);
                    }
                }
                else {
                    if (Sprite.ScreenBounds.Right < 0) {
                        WorldPosition = new Vector2(WorldPosition.X + (m_graphics.PreferredBackBufferWidth*2 + m_gap*2), WorldPosition.Y);
                    }
                }
            }
        }
    }
}
