/*
 * Builds a jagged bolt between two points as a chain of short lines whose random sideways offsets
 * are blended with the previous offset and tapered to zero near the target. Each line is drawn as
 * a stretched segment texture with half-circle caps. The shape is fixed at construction, and Draw
 * only repeats it with the tint scaled by the alpha multiplier.
 */
namespace LunarPanda.Lightning {
    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Class: Represents a single lightning bolt effect
    /// (http://www.gamedev.net/page/resources/_/technical/game-programming/2d-lightning-effect-from-a-novel-algorithm-r2424)
    /// </summary>
    internal class LightningBolt {
        /// <summary>
        /// One generator is shared by every bolt, so bolts built in quick succession take different
        /// values from one sequence.
        /// </summary>
        private static readonly Random Random = new Random();
        private readonly List<Line> m_segments = new List<Line>();

        public LightningBolt(Vector2 source, Vector2 dest, Color color, float height, float alphaMultiplier = 0.4f) {
            m_segments = CreateBolt(source, dest, height);
            Tint = color;
            AlphaMultiplier = alphaMultiplier;
        }

        private float AlphaMultiplier { get; set; }

        private Color Tint { get; set; }

        public void Draw(SpriteBatch spriteBatch) {
            foreach (var seg in m_segments) {
                // Multiplying a Color by a float scales all four channels, so the default 0.4 dims
                // and fades the tint together.
                seg.Draw(spriteBatch, Tint*AlphaMultiplier);
            }
        }

        /// <summary>
        /// Given a starting a target location and a width, constructs lightning bolt
        /// made up of several line segments
        /// </summary>
        private static List<Line> CreateBolt(Vector2 source, Vector2 dest, float height) {
            var diff = dest - source;
            var tangent = Vector2.Normalize(new Vector2(diff.Y, -diff.X));
            var length = diff.Length();

            // Create a list containing the percent along the line where the breaks of the lightning bolt will be.
            // On average, there should be a division every 4 pixels.
            var nDivisions = (int) (length/4) + 5;
            // For a 100-pixel bolt nDivisions is 30 random breaks; with the leading 0 the sorted
            // list holds 31 points, giving 30 lines in the loop plus the closing one to dest.
            var divisions = new List<float>(nDivisions) {0};
            for (var i = 0; i < nDivisions; i++) {
                divisions.Add(Rand(0, 1));
            }
            divisions.Sort();

            var scale = height/3;
            var alpha = 1.0f/scale;
            var lines = new List<Line>(nDivisions);

            var prev = source;
            var prevDisplace = 0f;

            for (var i = 1; i < divisions.Count; i++) {
                var pct = divisions[i];
                var fade = length*alpha*(pct - divisions[i - 1]);

                // Past 95% of the way the envelope falls linearly from 1 to 0, so the last breaks
                // converge on the straight line and the bolt ends at dest.
                var envelope = pct > 0.95f ? 20*(1 - pct) : 1;
                var disp = Rand(-scale, scale);
                // This equals disp*fade + prevDisplace*(1 - fade), with alpha being 3/height; for
                // length 100, height 30 and a gap of 0.04, fade is 0.4, so closely spaced breaks
                // stay near the previous offset.
                disp -= (disp - prevDisplace)*(1 - fade);
                disp *= envelope;

                var point = source + (pct*diff) + (disp*tangent);

                lines.Add(new Line(prev, point, 2));
                prev = point;
                prevDisplace = disp;
            }

            lines.Add(new Line(prev, dest, 2));
            return lines;
        }

        private static float Rand(float min, float max) {
            return (float) Random.NextDouble()*(max - min) + min;
        }

        private class Line {
            private readonly Vector2 m_a;
            private readonly Vector2 m_b;
            private readonly float m_thickness;

            public Line(Vector2 a, Vector2 b, float thickness = 1) {
                m_a = a;
                m_b = b;
                m_thickness = thickness;
            }

            public void Draw(SpriteBatch spriteBatch, Color tint) {
                var line = m_b - m_a;
                var rotation = (float) Math.Atan2(line.Y, line.X);

                var lineFudge = m_thickness/8;
                // The half circle's origin is the middle of its right edge, so at m_a it extends
                // behind the line start and, rotated by pi at m_b, beyond the line end, rounding
                // both ends; all three draws share the thickness/8 scale.
                var halfCircleLocation = new Vector2(Art.HalfCircle.Width, Art.HalfCircle.Height/2f);

                var lineCenter = new Vector2(0, Art.LightningSegment.Height/2f);
                var lineSize = new Vector2(line.Length(), lineFudge);

                spriteBatch.Draw(Art.LightningSegment, m_a, null, tint, rotation, lineCenter, lineSize, SpriteEffects.None, 0f);
                spriteBatch.Draw(Art.HalfCircle, m_a, null, tint, rotation, halfCircleLocation, lineFudge, SpriteEffects.None, 0f);
                spriteBatch.Draw(Art.HalfCircle, m_b, null, tint, rotation + MathHelper.Pi, halfCircleLocation, lineFudge, SpriteEffects.None, 0f);
            }
        }
    }
}
