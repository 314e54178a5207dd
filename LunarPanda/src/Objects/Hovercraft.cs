/*
 * Builds and runs the hovering craft of a level. LoadTextures must run before Reset, because Reset
 * draws a random entry from the sprite-sheet list it fills. Reset turns each hovercraft entry of
 * the level data into an animated actor, supplying a random speed and a random direction when the
 * data leaves them at zero, and starts a looping sound if the resulting actors report activity.
 * CollidesWith returns the first actor whose sprite overlaps the given sprite. Pause and resume
 * stop and restart that sound, and each actor bobs up and down on a sine wave.
 */
using System;
using System.Collections.Generic;
using GameLibrary;
using Microsoft.Xna.Framework;
using MyDataTypes;

namespace LunarPanda.Objects
{
    public class Hovercraft : LevelActors
    {
        readonly ISound m_hoverfx;

        public Hovercraft(GameBackground background, IAudio audio)
            : base(background)
        {
            m_actors = new List<LevelActor>();
            m_hoverfx = audio.Request("hovercraft");
        }

        /// <summary>
        /// Sheet, scale and vertical offset per sprite kind; it holds one entry, so the random
        /// index in Reset is always 0.
        /// </summary>
        List<SpriteInfo> SpriteInfo { get; set; }

        protected override void LoadTextures()
        {
            ResourceManager resourceManager = TheGame.Instance.ResourceManager;

            SpriteInfo = new List<SpriteInfo>(1)
            {
                new SpriteInfo(new SpriteSheet(resourceManager, "Hovercrafts/Hovercraft2Sheet"), 0.3f, 15),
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

            if (levelData.Hovercrafts == null)
                return;

            foreach (var hovercraft in levelData.Hovercrafts)
            {
                // The same index picks the sheet, the scale and the Y offset, so all three stay
                // consistent.
                var index = m_random.Next(SpriteInfo.Count);

                var sprite = new Sprite(SpriteInfo[index].SpriteSheet, 0)
                    {Scale = SpriteInfo[index].Scale};
                sprite.Animator.Enabled = true;
                sprite.Animator.FramesPerSecond = 8;
                sprite.Animator.ReverseFrames = true;

                sprite.PreGenerateCollisionData();

                // A speed under 0.01 counts as unset: Next(1, 100) gives 1 to 99, so the speed
                // ranges from 0.3 to 29.7; a roll of 50 gives 0.5 * 30 = 15.
                var speed = hovercraft.Speed < 0.01
                                ? ((float) m_random.Next(1, 100)/100)*30
                                : hovercraft.Speed;

                // A random X lies in -1 to 0.99 and a random Y only in -0.25 to about 0.25, so
                // random headings are mostly horizontal.
                var direction = hovercraft.Direction == Vector2.Zero
                                    ? new Vector2(m_random.Next(-100, 100)/100.0f,
                                                  m_random.Next(-100, 100)/400.0f)
                                    : hovercraft.Direction;
                // Normalize so that the length of Velocity equals speed. A random pick of (0, 0)
                // has no direction to normalize and leaves the hovercraft in place.
                if (direction != Vector2.Zero)
                    direction.Normalize();

                // Level positions are fractions of the back buffer, with Y measured up from the
                // bottom: on a 720-pixel-high buffer, Y = 0.25 gives (1 - 0.25) * 720 = 540, plus
                // the sheet's YOffset.
                var actor = new HovercraftActor(m_graphics, sprite)
                    {
                        WorldPosition =new Vector2(
                            hovercraft.Position.X*m_graphics.PreferredBackBufferWidth,
                            (1f - hovercraft.Position.Y)*m_graphics.PreferredBackBufferHeight + SpriteInfo[index].YOffset),
                        Velocity = direction*speed,
                    };

                m_actors.Add(actor);
            }

            // Started once per Reset, only when the level has hovercraft; a stage switch stops the
            // one from an earlier level.
            if (HasActiveActors)
                m_hoverfx.Play(true);
        }

        public override void OnGamePause()
        {
            // The sound is stopped before the base pause handling and restarted before the base
            // resume handling.
            m_hoverfx.Stop(true);
            base.OnGamePause();
        }

        public override void OnGameResume()
        {
            m_hoverfx.Play(true);
            base.OnGameResume();
        }
        
        /// <summary>
        /// Leaves movement to LevelActor and adds only a vertical bob.
        /// </summary>
        class HovercraftActor : LevelActor
        {
            public HovercraftActor(GraphicsDeviceManager graphics, Sprite sprite) : base(graphics, sprite)
            {}

            protected override void GetPositionAdjust(GameTime gameTime, out Vector2 delta)
            {
                const int wavyMilliseconds = 1500;
                // The fraction through a 1500 ms cycle of total game time, so every hovercraft
                // bobs in the same phase.
                var wavyValue = gameTime.TotalGameTime.TotalMilliseconds%wavyMilliseconds/wavyMilliseconds;
                var wavyAngle = (float)(wavyValue * 360);
                // The bob is 5 pixels in amplitude: at 375 ms the angle is 90° and the offset is
                // +5; at 750 ms it is back to 0.
                var wavyYAdjust = Math.Sin(MathHelper.ToRadians(wavyAngle)) * 5;
                delta = new Vector2(0, (float)wavyYAdjust);
            }
        }
    }

    /// <summary>
    /// Exposes the actor's sprite through ILandingTarget so that it can be tested as a surface to
    /// land on.
    /// </summary>
    public class LandableLevelActor : LevelActor, ILandingTarget
    {
        public LandableLevelActor(GraphicsDeviceManager graphics, Sprite sprite) : base(graphics, sprite)
        {}

        public Sprite GetSprite()
        {
            return Sprite;
        }
    }
}
