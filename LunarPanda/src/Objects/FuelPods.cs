/*
 * Manages a level's fuel pods. Reset builds one drifting, spinning actor for each pod in the level
 * data, collision tests the panda sprite against these actors, and touching one sets fuel back to
 * the level's starting amount and removes that pod. LoadTextures must run before Reset, because
 * Reset builds its sprites from the loaded texture.
 */
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyDataTypes;

namespace LunarPanda.Objects
{
    public class FuelPods : LevelActors
    {
        private Texture2D m_texture;
        private ISound m_fuelcollect;

        public FuelPods(GameBackground background) : base(background)
        {
            m_actors = new System.Collections.Generic.List<LevelActor>();
        }

        protected override void LoadTextures()
        {
            var resourceManager = TheGame.Instance.ResourceManager;
            m_texture = resourceManager.Load<Texture2D>("fuel");
            m_fuelcollect = TheGame.Instance.Audio.Request("fuelcollect");
        }

        /// <summary>
        /// Returns the first pod in list order whose sprite overlaps the given sprite, or null with
        /// false when none does.
        /// </summary>
        public override bool CollidesWith(Sprite sprite, out LevelActor actor)
        {
            foreach (var a in m_actors) {
                if (a.Sprite.CollidesWith(sprite)) {
                    actor = a;
                    return true;
                }
            }

            actor = null;
            return false;
        }

        /// <summary>
        /// Picking up fuel never kills the player or ends the level, and the fuel is set back to
        /// the initial value rather than added to.
        /// </summary>
        public override void OnCollision(LevelActor actor, GameStats gameStats, LevelData levelData, out bool dead, out bool finale)
        {
            dead = false;
            finale = false;
            gameStats.Fuel = levelData.InitialFuel;
            m_fuelcollect.Play(true);
            m_actors.Remove(actor);
        }

        public override void Reset(LevelData levelData)
        {
            m_actors.Clear();
            // A level with no pods leaves the list empty.
            if (levelData.FuelPods == null)
            {
                return;
            }

            foreach (var fuelPod in levelData.FuelPods)
            {
                var sprite = new Sprite(m_texture) {Scale = 1f};
                sprite.CenterOrigin();

                sprite.PreGenerateCollisionData();

                // A pod without a set direction gets a random one, with X in [-1, 0.99] and a Y
                // range four times smaller, so it drifts mostly sideways.
                var direction = fuelPod.Direction == Vector2.Zero ? new Vector2(m_random.Next(-100, 100) / 100f, m_random.Next(-100, 100) / 400f) : fuelPod.Direction;
                // Normalizing keeps the speed equal to fuelPod.Speed whatever the direction
                // length; a random pick of (0, 0) has none and leaves the pod still.
                if (direction != Vector2.Zero)
                    direction.Normalize();
                // World Y counts up from the bottom, so a Position.Y of 0.25 on a 720-pixel screen
                // gives world Y 540, which LevelActor maps back to screen row 180 at zero scroll.
                // The spin is at most about 1/6 radian per second.
                var actor = new FuelPodActor(m_graphics, sprite)
                {
                    RotationalVelocity = (m_random.Next(-100, 100) / 600f),
                    WorldPosition = new Vector2(fuelPod.Position.X * m_graphics.PreferredBackBufferWidth, (1 - fuelPod.Position.Y) * m_graphics.PreferredBackBufferHeight),
                    Velocity = direction * fuelPod.Speed
                };

                m_actors.Add(actor);
            }
        }

        public class FuelPodActor : LevelActor
        {
            public FuelPodActor(GraphicsDeviceManager graphics, Sprite sprite) : base(graphics, sprite)
            {
            }
        }
    }
}
