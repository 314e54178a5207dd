/*
 * Draws a tall background image and five moon sprites that scroll with it, and scatters the moons
 * at random without overlap. Initialize and LoadContent must run before any draw or Reset, because
 * they supply the graphics settings, the texture and the moon sprites. Each moon keeps its resting
 * position as its dictionary value, since drawing overwrites the sprite's Position with that value
 * shifted by the scroll.
 */
using System;
using System.Linq;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace LunarPanda.Objects
{
    public class GameBackground
    {
        private GraphicsDeviceManager m_graphics;
        private Texture2D m_myTexture;
        private Dictionary<Sprite, Vector2> m_moonSprites;
        private readonly Random m_random = new Random();

        public int Width
        {
            get
            {
                return m_myTexture.Width;
            }
        }

        public int Height
        {
            get
            {
                return m_myTexture.Height;
            }
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            m_graphics = graphics;
        }

        public void LoadContent(ResourceManager resourceManager)
        {
            m_myTexture = resourceManager.Load<Texture2D>("background");

            m_moonSprites = new Dictionary<Sprite, Vector2>();
            foreach (var sprite in new[] { "Moons/moon1", "Moons/moon2", "Moons/moon3", "Moons/moon4", "Moons/moon5"}
                .Select(moonAsset => new Sprite(resourceManager.Load<Texture2D>(moonAsset))))
            {
                sprite.CenterOrigin();
                m_moonSprites.Add(sprite, Vector2.Zero);
            }
        }

        public void DrawBackground(SpriteBatch spriteBatch, float backgroundScroll)
        {
            // At zero scroll the bottom of the image sits at the bottom of the screen, and a
            // growing scroll moves it down. E.g. a 2000-pixel image on a 720-pixel screen starts
            // at -1280, and its top reaches row 0 at a scroll of 1280.
            var yOffset = -m_myTexture.Height + m_graphics.PreferredBackBufferHeight + backgroundScroll;
            spriteBatch.Draw(m_myTexture, new Vector2(0, yOffset), Color.White);
        }

        public void DrawMoons(SpriteBatch spriteBatch, float backgroundScroll)
        {
            var yOffset = -m_myTexture.Height + m_graphics.PreferredBackBufferHeight + backgroundScroll;
            foreach (var sprite in m_moonSprites)
            {
                var spriteKey = sprite.Key;
                var position = sprite.Value;

                spriteKey.Position = position + new Vector2(0, yOffset);
                spriteBatch.Draw(spriteKey, Color.White);
            }
        }

        public void Reset()
        {
            foreach (var sprite in m_moonSprites.ToList().Select(kvp => kvp.Key))
            {
                // Next(2, 4) gives 2 or 3, so the stretch amount is 0.02 or 0.03, with a duration
                // argument from 2000 to 4999; the scale runs from 0.30 to 0.79.
                sprite.Easing = new SpriteStretchEasing(m_random.Next(2000, 5000), m_random.Next(2, 4) / 100f);
                sprite.Scale = m_random.Next(30, 80) / 100f;
            }

            RepositionMoons();
        }

        private void RepositionMoons()
        {
            foreach (var sprite in m_moonSprites.Keys)
            {
                sprite.Position = Vector2.Zero;
            }

            // Zero marks a moon that is not yet placed. A placed moon gets a Y of at least half
            // the image height, so it never reads as zero again. Each moon is rolled again until
            // it collides with none of the others.
            while (m_moonSprites.Select(o => o.Key.Position).Contains(Vector2.Zero))
            {
                var sprite = m_moonSprites.Keys.First(o => o.Position == Vector2.Zero);
                do
                {
                    sprite.Position = new Vector2(m_random.Next(0, m_myTexture.Width), m_myTexture.Height * m_random.Next(50, 100) / 100f);
                } while (sprite.CollidesWith(m_moonSprites.Keys.Except(new[] { sprite })));
            }

            // Walks a copy of the keys so the dictionary values can be written inside the loop.
            foreach (var sprite in m_moonSprites.Keys.ToList())
            {
                m_moonSprites[sprite] = sprite.Position;
            }
        }
    }
}
