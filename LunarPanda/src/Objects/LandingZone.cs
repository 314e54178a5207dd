/*
 * A scoring pad on the surface, holding its score, an "x"-prefixed score label, a sprite and a
 * world position. Draw sets the sprite's position each frame before drawing it, so the sprite's
 * position reflects the most recent Draw. The label sits ZoneHeight + 6 = 8 pixels below that
 * position.
 */
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Objects
{
    class LandingZone
    {
        const int ZoneHeight = 2;
        
        public const int FlatWidth = 35;
        public const int EasyFlatWidth = 50;
        
        readonly GraphicsDeviceManager m_graphics;
        readonly SpriteFont m_font;
        Vector2 m_worldPosition;

        string ScoreString { get; set; }

        public int Score { get; private set; }
        public Sprite Sprite { get; private set; }

        public LandingZone(GraphicsDeviceManager graphics, int score, 
            Vector2 worldPosition, SpriteFont font,
            Sprite landingZoneSprite)
        {
            m_graphics = graphics;

            Score = score;
            ScoreString = "x" + score;
            m_font = font;
            Sprite = landingZoneSprite;
            m_worldPosition = worldPosition;
        }

        public void Draw(SpriteBatch spriteBatch, float backgroundScroll)
        {
            // World Y counts up from the bottom, and the scroll shifts it: on a 720-pixel-high
            // buffer with Y = 100 and scroll 0, the screen Y is 620.
            var screenPosition = m_graphics.PreferredBackBufferHeight - m_worldPosition.Y + backgroundScroll;
            Sprite.Position = new Vector2(m_worldPosition.X, screenPosition);

            spriteBatch.Draw(Sprite, Color.White);

            spriteBatch.DrawString(m_font, ScoreString, Sprite.Position + new Vector2(0, ZoneHeight + 6), Color.Yellow);
        }
    }
}
