/*
 * Creates the level's mines and handles collisions with them. LoadTextures must run before Reset,
 * because Reset picks one of the three loaded textures for each mine. Reset also gives each mine a
 * random spin, a position scaled from fractional level coordinates, a delayed-start flag and a
 * starting X target in pixels. MineActor holds still until it is active. After that it takes the
 * homing velocity from its base class, but while a starting X target remains it replaces the
 * horizontal part with a move at full speed toward that target.
 */
using System;
using System.Collections.Generic;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyDataTypes;

namespace LunarPanda.Objects
{
    public class MineField : LevelActors
    {
        public MineField(GameBackground background)
            : base(background)
        {
            m_actors = new List<LevelActor>();
        }

        List<Texture2D> Textures { get; set; }

        protected override void LoadTextures()
        {
            var resourceManager = TheGame.Instance.ResourceManager;
            Textures = new List<Texture2D>(3)
            {
                resourceManager.Load<Texture2D>("Mines/mine1"),
                resourceManager.Load<Texture2D>("Mines/mine2"),
                resourceManager.Load<Texture2D>("Mines/mine3"),
            };
        }

        public override bool CollidesWith(Sprite sprite, out LevelActor actor)
        {
            foreach (LevelActor levelActor in m_actors)
            {
                if (levelActor.Sprite.CollidesWith(sprite))
                {
                    actor = levelActor;
                    return true;
                }
            }
            actor = null;
            return false;
        }

        public override void Reset(LevelData levelData)
        {
            m_actors.Clear();

            if (levelData.Mines == null)
                return;

            foreach (var mine in levelData.Mines)
            {
                // Next(0, Count) picks any of the three textures, and CenterOrigin centres the
                // sprite on its own middle.
                var sprite = new Sprite(Textures[m_random.Next(0, Textures.Count)], 0)
                    {Scale = 0.3f};
                sprite.CenterOrigin();

                sprite.PreGenerateCollisionData();

                var actor = new MineActor(sprite, mine.Speed, m_graphics)
                    {
                        RotationalVelocity = (float)(m_random.Next(1, 4) / 100.0f * 2.0 * Math.PI),
                        WorldPosition = new Vector2(mine.Position.X*m_graphics.PreferredBackBufferWidth,
                                                    (1f - mine.Position.Y)*m_graphics.PreferredBackBufferHeight),
                        IsActive = !mine.DelayedStart,
                        InitialXTarget = mine.InitialXTarget * m_graphics.PreferredBackBufferWidth
                    };
                m_actors.Add(actor);
            }
        }
        public class MineActor : HomingActor
        {
            public bool IsActive { get; set; }
            public float InitialXTarget { get; set; }

            public MineActor(Sprite sprite, float speed, GraphicsDeviceManager graphics) : base(sprite, speed, graphics)
            {
                IsActive = true;
            }

            protected override void UpdateVelocity(GameTime gameTime, Sprite mrPandaSprite)
            {
                if (!IsActive) //hasn't become visible on screen yet, so don't adjust the velocity
                {
                    var mrPandaBounds = mrPandaSprite.ScreenBounds;
                    var mineBounds = Sprite.ScreenBounds;

                    // Activation happens once the bottom of the panda's screen bounds reaches the
                    // mine's top edge; nothing here sets IsActive back to false.
                    if (mrPandaBounds.Bottom >= mineBounds.Top) //on screen already
                    {
                        IsActive = true;
                    }
                }

                if (!IsActive)
                {
                    // An inactive mine is held still each frame without consulting the homing
                    // logic.
                    Velocity = Vector2.Zero;
                    return;
                }

                base.UpdateVelocity(gameTime, mrPandaSprite);

                // Within 10 pixels of the target, the target is cleared and the base velocity is
                // kept. Otherwise X moves at m_speed toward the target, and Y keeps the base
                // value; a target of 640 with the mine at X 500 gives +m_speed.
                if (InitialXTarget > 0.0f)
                {
                    //we're close enough to our target, so we can ignore this initial target logic
                    if (Math.Abs(InitialXTarget - Sprite.Position.X) <= 10.0f)
                    {
                        InitialXTarget = 0.0f;
                        return;
                    }

                    //otherwise, slowly pan over to it by adjusting only the x velocity
                    Velocity = new Vector2(Math.Sign(InitialXTarget - Sprite.Position.X)*m_speed, Velocity.Y);
                }
            }
        }
    }
}
