/*
 * Samples colours from a texture that repeats endlessly, at a given scale, for per-pixel queries.
 * The texture's pixels are copied into an array once, at construction. GetPixelColor divides by
 * the scale and averages five nearby samples to soften edges. Each sample wraps its coordinates,
 * so any integer position maps into the texture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    public class Tile
    {
        private readonly Texture2D m_texture;
        private readonly float m_scale;
        private readonly Color[] m_colors1D;
        /// <summary>
        /// Buffer for the five samples, shared by every lookup so no list is allocated per call.
        /// </summary>
        private readonly List<Color> m_sampleList = new List<Color>(5);

        public Tile(Texture2D texture, float scale)
        {
            m_texture = texture;
            m_scale = scale;

            m_colors1D = new Color[texture.Width * texture.Height];
            texture.GetData(m_colors1D);
        }

        public Color GetPixelColor(int x, int y)
        {
            // With scale 2, pixel (6, 3) samples around texture position (3, 1.5).
            return GetAntiAliasedColor(x / m_scale, y / m_scale);
        }

        private Color GetAntiAliasedColor(float x, float y)
        {
            m_sampleList.Clear();
            // Plus-shaped kernel: the centre plus four half-texel offsets, all weighted equally.
            m_sampleList.Add(GetRawData(x, y + 0.5f));
            m_sampleList.Add(GetRawData(x, y - 0.5f));
            m_sampleList.Add(GetRawData(x + 0.5f, y));
            m_sampleList.Add(GetRawData(x, y));
            m_sampleList.Add(GetRawData(x - 0.5f, y));

            Vector4 aaColor = Vector4.Zero;
            foreach (var color in m_sampleList)
            {
                aaColor += color.ToVector4();
            }

            // Sums as floats and divides by Count for the mean; FromNonPremultiplied then
            // premultiplies RGB by the averaged alpha.
            return Color.FromNonPremultiplied(aaColor / m_sampleList.Count);
        }

        private Color GetRawData(float fx, float fy)
        {
            // Floor, not truncation, so -0.5 is texel -1 and wraps to the last one.
            int x = (int)System.Math.Floor(fx);
            int y = (int)System.Math.Floor(fy);

            // The loops bring negatives into range: x = -1 on a 16-wide texture becomes 15, and
            // the modulo below turns x = 20 into 4.
            while (x < 0)
                x += m_texture.Width;

            while (y < 0)
                y += m_texture.Height;

            x = x % m_texture.Width;
            y = y % m_texture.Height;

            // Row-major index into the copied pixel array.
            return m_colors1D[x + (y * m_texture.Width)];
        }
    }
}
