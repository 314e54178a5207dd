/*
 * Animates 150 snowflakes that fall and sway across the background while IsSnowing is set. The
 * constructor gives each flake a random size, fall speed, start altitude, column, clock and sway
 * rate once. Update only advances each clock, and Draw derives position and opacity from it, so
 * flakes loop forever without being recreated. FlakeTexture must be set before drawing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Objects
{
    public class SnowField {
        private readonly int m_screenHeight;
        private readonly Random m_random;
        private readonly List<Flake> m_flakes;

        public bool IsSnowing { get; set; }
        public Texture2D FlakeTexture { get; set; }

        public SnowField(int screenWidth, int screenHeight) {
            m_screenHeight = screenHeight;
            m_random = new Random();
            m_flakes = new List<Flake>();

            for (int index = 0; index < 150; ++index) {
                // Scale runs from 0.5 to 0.999, and fall speed from 15 to 39 pixels per second.
                float sizeFactor = m_random.Next(500, 1000) / 1000.0f;
                int speed = m_random.Next(15, 40);
                // Spawn altitude lies between 1.5 and 2 screen heights: on a 720-pixel screen it
                // is 1440 minus 0 to 359, so 1081 to 1440.
                int startAlt = screenHeight * 2 - m_random.Next(0, (int)(screenHeight * 0.5));
                int initialX = m_random.Next(0, screenWidth);
                // The sway frequency runs from 0.02 to 0.18.
                float oscillationsPerSecond = (m_random.Next(1, 10) / 50.0f);
                // A random start time of up to 100 seconds spreads the flakes along their fall and
                // sway cycles.
                int initialTimeMs = m_random.Next(0, 100000);
                m_flakes.Add(new Flake(sizeFactor, speed, startAlt, initialX, initialTimeMs, oscillationsPerSecond));
            }
        }

        public void Update(GameTime gameTime) {
            if (!IsSnowing) {
                return;
            }

            foreach (Flake flake in m_flakes) {
                flake.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch, int backgroundScroll) {
            if (!IsSnowing) {
                return;
            }

           foreach (Flake flake in m_flakes) {
                flake.Draw(spriteBatch, FlakeTexture, backgroundScroll, m_screenHeight);
            }
        }

        private class Flake {
            private readonly float m_sizeFactor;
            private readonly int m_x;
            private readonly float m_speedPPS;
            private readonly int m_spawnAlt;
            private readonly float m_oscillationsPerSecond;

            private int m_alt;
            private double m_t;

            public Flake(float sizeFactor, float speedPPS, int spawnAlt, int initialX, double initialTimeMs, float oscillationsPerSecond) {
                m_sizeFactor = sizeFactor;
                m_x = initialX;
                m_alt = spawnAlt;
                m_t = initialTimeMs;
                m_speedPPS = speedPPS;
                m_oscillationsPerSecond = oscillationsPerSecond;
                m_spawnAlt = spawnAlt;
            }

            /// <summary>
            /// While it is not snowing, the field skips this call, so each flake's clock pauses.
            /// </summary>
            public void Update(GameTime gameTime) {
                m_t += gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            public void Draw(SpriteBatch spriteBatch, Texture2D flakeTexture, int backgroundScroll, int screenHeight) {
                double elapsedSeconds = m_t / 1000;

                // Distance fallen wraps at the spawn altitude, so the flake loops. With spawn
                // 1200, speed 20 and 65 seconds, it has fallen 1300, which wraps to 100 and gives
                // altitude 1100.
                m_alt = m_spawnAlt - ((int) (elapsedSeconds * m_speedPPS) % m_spawnAlt);
                var screenPos = screenHeight - m_alt + backgroundScroll;

                // Sways ±10 pixels around its column.
                double x = m_x + (Math.Cos(elapsedSeconds * m_oscillationsPerSecond * Math.PI * 2) * 10);

                // Fades in over the first 10% of each fall. With spawn 1200 and altitude 1100,
                // opacity is 100 / 120 ≈ 0.83, and the drawn alpha is 0.8 of that.
                float fadeinRange = m_spawnAlt * 0.1f;
                float opacity = (MathHelper.Clamp(m_spawnAlt - m_alt, 0, fadeinRange)) / fadeinRange;

                spriteBatch.Draw(flakeTexture, new Vector2((float)x, screenPos), null,
                               new Color(1f, 1f, 1f, 0.8f * opacity),
                               0, Vector2.Zero, m_sizeFactor, SpriteEffects.None, 0);
            }
        }
    }
}
