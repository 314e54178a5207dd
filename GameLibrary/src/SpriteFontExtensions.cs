/*
 * Measures line height from a single space, and string width, truncated to whole pixels.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
	public static class SpriteFontExtensions
	{
		public static int Height(this SpriteFont font)
		{
			return (int)font.MeasureString(" ").Y;
		}

		public static int Width(this SpriteFont font, string s)
		{
			return (int)font.MeasureString(s).X;
		}
	}
}
