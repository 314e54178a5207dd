/*
 * Draws a rectangular panel of any size from a single texture by cutting the texture into nine
 * regions and scaling each into place. Draw computes the texture's inner source rectangle once,
 * draws the centre, then hands that rectangle to DrawSides and DrawCorners. Those helpers derive
 * their edge and corner source rectangles from its Left, Right and Bottom. The draw order is
 * centre, then sides, then corners. The only state is the texture and the corner size, both fixed
 * at construction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Layers;

namespace GameLibrary.UI
{
    /// <summary>
    /// Draws a nine-slice panel: the corners are fixed size, the edges stretch along one axis and
    /// the centre stretches in both.
    /// </summary>
    public class BorderBitmap : Background
    {
        /// <summary>
        /// Supplies all nine regions; the centre source only has positive size when the texture's
        /// width and height each exceed twice the corner size.
        /// </summary>
        private readonly Texture2D m_texture;
        /// <summary>
        /// Used as the corner size both in the texture and in the target, so corners keep their
        /// source size while edges and centre stretch.
        /// </summary>
        private readonly int m_cornerPixels;

        public BorderBitmap(Texture2D texture, int cornerPixels)
        {
            if (texture == null)
            {
                // Thrown here because Draw reads the texture's width and height on every call.
                throw new ArgumentNullException("texture");
            }

            m_texture = texture;
            // Stored as given; a value of zero makes Draw stretch the whole texture over the
            // target.
            m_cornerPixels = cornerPixels;
        }

        /// <summary>
        /// Example: a 100x40 target with 8 corner pixels gets an 84x24 centre at (x+8, y+8), 84x8
        /// top and bottom edges, 8x24 side edges and 8x8 corners.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, int x, int y, int width, int height)
        {
            var sourceArea = new Rectangle(0, 0, m_texture.Width, m_texture.Height);
            // The texture's centre after removing cornerPixels on every side; e.g. a 32x32 texture
            // with 8 corner pixels gives a 16x16 centre at (8,8).
            var sourceInnerArea = new Rectangle(
                m_cornerPixels,
                m_cornerPixels,
                sourceArea.Width - (m_cornerPixels * 2),
                sourceArea.Height - (m_cornerPixels * 2));

            // First up, fill in the inner area
            spriteBatch.Draw(
                m_texture,
                new Rectangle(
                    x + m_cornerPixels,
                    y + m_cornerPixels,
                    width - (m_cornerPixels * 2),
                    height - (m_cornerPixels * 2)),
                sourceInnerArea,
                Color.White);

            // With no corner size the centre covers the whole texture and target, so no edges or
            // corners are drawn.
            if (m_cornerPixels > 0)
            {
                // Both helpers take the inner source rectangle so their regions line up with the
                // centre; for a 32x32 texture with 8 corner pixels, Right and Bottom are 24, so
                // the right and bottom strips start at 24.
                DrawSides(spriteBatch, x, y, width, height, sourceInnerArea);
                DrawCorners(spriteBatch, x, y, width, height, sourceInnerArea);
            }
        }

        /// <summary>
        /// Uses the position-only overload, so each corner is drawn at its source size without
        /// scaling, flush with the matching corner of the target.
        /// </summary>
        private void DrawCorners(SpriteBatch spriteBatch, int x, int y, int width, int height, Rectangle sourceInnerArea)
        {
            // Top left
            spriteBatch.Draw(
                m_texture,
                new Vector2(x, y),
                new Rectangle(0, 0, m_cornerPixels, m_cornerPixels),
                Color.White);

            // Top right
            spriteBatch.Draw(
                m_texture,
                new Vector2(x + width - m_cornerPixels, y),
                new Rectangle(
                    sourceInnerArea.Right,
                    0,
                    m_cornerPixels,
                    m_cornerPixels),
                Color.White);

            // Bottom right
            spriteBatch.Draw(
                m_texture,
                new Vector2(
                    x + width - m_cornerPixels,
                    y + height - m_cornerPixels),
                new Rectangle(
                    sourceInnerArea.Right,
                    sourceInnerArea.Bottom,
                    m_cornerPixels,
                    m_cornerPixels),
                Color.White);

            // Bottom left
            spriteBatch.Draw(
                m_texture,
                new Vector2(x, y + height - m_cornerPixels),
                new Rectangle(
                    0,
                    sourceInnerArea.Bottom,
                    m_cornerPixels,
                    m_cornerPixels),
                Color.White);
        }

        /// <summary>
        /// Top and bottom scale the inner width of the source to the target width minus both
        /// corners while keeping the corner height; left and right do the same vertically.
        /// </summary>
        private void DrawSides(SpriteBatch spriteBatch, int x, int y, int width, int height, Rectangle sourceInnerArea)
        {
            // Top
            spriteBatch.Draw(
                m_texture,
                new Rectangle(x + m_cornerPixels, y, width - (m_cornerPixels * 2), m_cornerPixels),
                new Rectangle(
                    sourceInnerArea.Left,
                    0,
                    sourceInnerArea.Width,
                    m_cornerPixels),
                Color.White);

            // Bottom
            spriteBatch.Draw(
                m_texture,
                new Rectangle(
                    x + m_cornerPixels,
                    y + height - m_cornerPixels,
                    width - (m_cornerPixels * 2),
                    m_cornerPixels),
                new Rectangle(
                    sourceInnerArea.Left,
                    sourceInnerArea.Bottom,
                    sourceInnerArea.Width,
                    m_cornerPixels),
                Color.White);

            // Left
            spriteBatch.Draw(
                m_texture,
                new Rectangle(x, y + m_cornerPixels, m_cornerPixels, height - (m_cornerPixels * 2)),
                new Rectangle(0,
                    m_cornerPixels,
                    m_cornerPixels,
                    sourceInnerArea.Height),
                Color.White);

            // Right
            spriteBatch.Draw(
                m_texture,
                new Rectangle(x + width - m_cornerPixels, y + m_cornerPixels, m_cornerPixels, height - (m_cornerPixels * 2)),
                new Rectangle(sourceInnerArea.Right,
                    m_cornerPixels,
                    m_cornerPixels,
                    sourceInnerArea.Height),
                Color.White);
        }
    }
}
