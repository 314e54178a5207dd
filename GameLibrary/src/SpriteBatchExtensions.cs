/*
 * Adds drawing helpers to SpriteBatch: text placed relative to the back buffer, sprites drawn from
 * their sheet frame with optional easing, and pixels and rectangles built from one 1×1 white
 * texture. That texture is created lazily by GetPixelSource and reused for every later call, so
 * DrawPixel, DrawFilledRect and DrawRect all go through it. SpriteBatchDebug is a global switch
 * that makes sprite drawing also plot collision points and bounds. Every method only queues draws,
 * so the batch must already have been begun.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
	public static class SpriteBatchExtensions
	{
	    /// <summary>
	    /// Global flag read by Draw(Sprite); when true each sprite also gets cyan collision points
	    /// and a yellow bounds outline.
	    /// </summary>
	    public static bool SpriteBatchDebug = false;

        /// <summary>
        /// Lazily made 1×1 white texture tinted by each call's colour; one instance for the whole
        /// process, created on the GraphicsDevice of the first batch that asks for it.
        /// </summary>
        private static Texture2D s_pixelSource;

		public static void DrawStringCentered(this SpriteBatch spriteBatch, SpriteFont spriteFont, string text, float y, Color color)
		{
            var width = spriteFont.MeasureString(text).X;
			// Centres horizontally on the back buffer only; y is used as given. Example: an
			// 800-wide buffer and 200-wide text give x = (800 - 200) * 0.5 = 300.
			float x = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - width) * 0.5f;
			spriteBatch.DrawString(spriteFont, text, new Vector2(x, y), color);
		}
        
		/// <summary>
		/// Centres on both axes of the back buffer size, whatever render target is currently set.
		/// </summary>
		public static void DrawStringCentered(this SpriteBatch spriteBatch, SpriteFont spriteFont, string text, Color color)
		{
            var stringSize = spriteFont.MeasureString(text);
            float x = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - stringSize.X) * 0.5f;
            float y = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferHeight - stringSize.Y) * 0.5f;
            spriteBatch.DrawString(spriteFont, text, new Vector2(x, y), color);
        }

	    /// <summary>
	    /// Places text at one of nine back-buffer anchors and then insets it by screenMargin. The
	    /// first switch computes the flush position; the second adds the margin and every case
	    /// jumps to Center, which performs the single draw.
	    /// </summary>
	    public static void DrawString(this SpriteBatch spriteBatch, SpriteFont spriteFont, string text, Color color, Alignment screenAlignment, int screenMargin = 0)
	    {
            var stringSize = spriteFont.MeasureString(text);
            float x;
            float y;

            switch (screenAlignment)
            {
                case Alignment.TopLeft:
                    x = 0;
                    y = 0;
                    break;
                case Alignment.Top:
                    x = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - stringSize.X) * 0.5f;
                    y = 0;
                    break;
                case Alignment.TopRight:
                    x = spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - stringSize.X;
                    y = 0;
                    break;
                case Alignment.Right:
                    x = spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - stringSize.X;
                    y = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferHeight - stringSize.Y) * 0.5f;
                    break;
                case Alignment.BottomRight:
                    x = spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - stringSize.X;
                    y = spriteBatch.GraphicsDevice.PresentationParameters.BackBufferHeight - stringSize.Y;
                    break;
                case Alignment.Bottom:
                    x = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - stringSize.X) * 0.5f;
                    y = spriteBatch.GraphicsDevice.PresentationParameters.BackBufferHeight - stringSize.Y;
                    break;
                case Alignment.BottomLeft:
                    x = 0;
                    y = spriteBatch.GraphicsDevice.PresentationParameters.BackBufferHeight - stringSize.Y;
                    break;
                case Alignment.Left:
                    x = 0;
                    y = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferHeight - stringSize.Y) * 0.5f;
                    break;
                case Alignment.Center:
                    x = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferWidth - stringSize.X) * 0.5f;
                    y = (spriteBatch.GraphicsDevice.PresentationParameters.BackBufferHeight - stringSize.Y) * 0.5f;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("screenAlignment");
            }

            // Each case pushes the text inward along the axes its anchor touches. Example: margin
            // 10 at BottomRight, 800×600 buffer, 100×20 text gives (700 - 10, 580 - 10) = (690,
            // 570).
            switch (screenAlignment)
            {
                case Alignment.TopLeft:
                    x += screenMargin;
                    y += screenMargin;
                    goto case Alignment.Center;
                
                case Alignment.Top:
                    y += screenMargin;
                    goto case Alignment.Center;
                
                case Alignment.TopRight:
                    x -= screenMargin;
                    y += screenMargin;
                    goto case Alignment.Center;

                case Alignment.Right:
                    x -= screenMargin;
                    goto case Alignment.Center;
                
                case Alignment.BottomRight:
                    x -= screenMargin;
                    y -= screenMargin;
                    goto case Alignment.Center;

                case Alignment.Bottom:
                    y -= screenMargin;
                    goto case Alignment.Center;

                case Alignment.BottomLeft:
                    x += screenMargin;
                    y -= screenMargin;
                    goto case Alignment.Center;

                case Alignment.Left:
                    x += screenMargin;
                    goto case Alignment.Center;

                // Center gets no margin and is also the shared draw step every other case reaches
                // through goto.
                case Alignment.Center:
                    spriteBatch.DrawString(spriteFont, text, new Vector2(x, y), color);
                    break;

                default: 
                    throw new ArgumentOutOfRangeException("screenAlignment");
            }
	    }

		/// <summary>
		/// Draws the sprite's current animation frame. Position, rotation and scale are copied into
		/// locals before easing, so the easing changes only this draw and never the Sprite itself.
		/// The single Scale is split into x and y so an easing can stretch one axis.
		/// </summary>
		public static void Draw(this SpriteBatch spriteBatch, Sprite sprite, Color color)
		{
            var position = sprite.Position;
			var rotation = sprite.Radians;
			var xScale = sprite.Scale;
			var yScale = sprite.Scale;

			if (sprite.Easing != null)
				sprite.Easing.Ease(ref rotation, ref xScale, ref yScale, ref position);

			// The source rectangle comes from the sheet's integer indexer at the animator's frame;
			// no flipping, layer depth 0.
			spriteBatch.Draw(sprite.SheetTexture,
				position,
				sprite.SpriteSheet[sprite.Animator.Frame],
				color, rotation, sprite.Origin, new Vector2(xScale, yScale),
				SpriteEffects.None, 0);

			if (SpriteBatchDebug)
			{
                // Each collision point is mapped through the sprite's RenderTransform and plotted
                // as one pixel.
                foreach (var collisionPoint in sprite.CurrentFrameCollisionData.CollisionPoints)
			    {
			        var transformedCollisionPoint = Vector2.Transform(collisionPoint, sprite.RenderTransform);
                    spriteBatch.DrawPixel(transformedCollisionPoint, Color.Cyan);
			    }

                spriteBatch.DrawRect(sprite.ScreenBounds, Color.Yellow);
			}
		}

	    /// <summary>
	    /// Creates the white pixel on the first call; every later call returns the cached texture.
	    /// </summary>
	    private static Texture2D GetPixelSource(SpriteBatch spriteBatch)
	    {
            if (s_pixelSource == null)
            {
                s_pixelSource = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                s_pixelSource.SetData(new[] { Color.White });
            }

            return s_pixelSource;
	    }

        public static void DrawPixel(this SpriteBatch spriteBatch, Vector2 position, Color color)
	    {
            // The 1×1 texture at scale one covers exactly one pixel at position, tinted by color.
            spriteBatch.Draw(GetPixelSource(spriteBatch), position, null, color, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0f);
	    }

        public static void DrawFilledRect(this SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
            // Stretches the 1×1 texture over the whole rectangle for a solid fill.
            spriteBatch.Draw(GetPixelSource(spriteBatch), rect, color);
        }

        /// <summary>
        /// Outlines with one DrawPixel per border pixel, so cost grows with the perimeter. Right
        /// and Bottom are included: a rect at (0,0) sized 10×5 gets pixels for x 0 to 10 and y 0 to
        /// 5, one past what DrawFilledRect covers, and corners are drawn twice.
        /// </summary>
        public static void DrawRect(this SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
            for (int x = rect.Left; x <= rect.Right; ++x)
            {
                spriteBatch.DrawPixel(new Vector2(x, rect.Top), color);
                spriteBatch.DrawPixel(new Vector2(x, rect.Bottom), color);
            }

            for (int y = rect.Top; y <= rect.Bottom; ++y)
            {
                spriteBatch.DrawPixel(new Vector2(rect.Left, y), color);
                spriteBatch.DrawPixel(new Vector2(rect.Right, y), color);
            }

        }


	}
}
