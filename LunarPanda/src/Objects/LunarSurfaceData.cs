/*
 * Holds a moon surface sprite and its landing zones. It draws the sprite bottom-aligned to the
 * screen, shifted by the background scroll, with the zones on top, and answers which zone a point
 * or sprite touches. It also gives subclasses helpers that write colours into a row-major pixel
 * buffer, with tiles cached by asset name.
 */
namespace LunarPanda.Objects {
    using System.Collections.Generic;
    using System.Linq;

    using GameLibrary;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Base class for LunarSurfaceData instances
    /// </summary>
    internal class LunarSurfaceData {
        protected const float TileSizeFactor = 0.25f;

        protected readonly GraphicsDeviceManager m_graphics;
        /// <summary>
        /// Shared by every instance, so each tile asset is loaded and scaled only once.
        /// </summary>
        private static readonly Dictionary<string, Tile> TileCache = new Dictionary<string, Tile>();

        public Sprite Sprite { get; protected set; }

        public List<LandingZone> LandingZones { get { return m_landingZones; } }

        private readonly List<LandingZone> m_landingZones = new List<LandingZone>();

        protected LunarSurfaceData(GraphicsDeviceManager graphics) {
            m_graphics = graphics;
        }

        public static Tile CreateTile(string tileAsset) {
            if (!TileCache.ContainsKey(tileAsset)) {
                TileCache.Add(tileAsset, new Tile(TheGame.Instance.ResourceManager.Get<Texture2D>(tileAsset), TileSizeFactor));
            }
            return TileCache[tileAsset];
        }

        public void DrawSurface(SpriteBatch spriteBatch, float backgroundScroll) {
            var backgroundHeight = Sprite.Height;
            // For a 900-pixel-high sprite on a 720-high screen with no scroll, y is -180, so the
            // sprite's bottom meets the screen's bottom; a positive scroll moves it down.
            var y = m_graphics.PreferredBackBufferHeight - backgroundHeight + backgroundScroll;
            Sprite.Position = new Vector2(0, y);
            spriteBatch.Draw(Sprite, Color.White);
            foreach (var landingZone in m_landingZones) {
                landingZone.Draw(spriteBatch, backgroundScroll);
            }
        }

        /// <summary>
        /// DrawSurface already draws the zones, so this draws them without the surface.
        /// </summary>
        public void DrawLandingZones(SpriteBatch spriteBatch, float backgroundScroll) {
            foreach (var landingZone in m_landingZones) {
                landingZone.Draw(spriteBatch, backgroundScroll);
            }
        }

        protected static void SetPixelUsingTile(IList<Color> targetBuffer, Texture2D targetTexture, int x, int y, Tile tile) {
            SetPixelUsingTile(targetBuffer, targetTexture, x, y, tile, Vector2.Zero);
        }

        private static void SetPixelUsingTile(IList<Color> targetBuffer, Texture2D targetTexture, int x, int y, Tile tile, Vector2 tileScreenOrigin) {
            SetPixel(targetBuffer, targetTexture, x, y, tile.GetPixelColor((int) (x - tileScreenOrigin.X), (int) (y - tileScreenOrigin.Y)));
        }

        protected static void SetPixel(IList<Color> buffer, Texture2D myTexture, int x, int y, Color color) {
            // Row-major index: on a 1280-wide texture, (3, 2) writes element 2563.
            buffer[x + (myTexture.Width)*y] = color;
        }

        public bool LandingZoneCollidesWith(Sprite sprite) {
            return m_landingZones.Any(o => o.Sprite.CollidesWith(sprite));
        }

        public LandingZone LandingZoneAtPoint(Vector2 point, Sprite pandaSprite) {
            // Returns the first zone, in list order, whose sprite the panda sprite reports the
            // point colliding with, or null if none does.
            return m_landingZones.FirstOrDefault(o => pandaSprite.CheckPointCollision(point, o.Sprite));
        }

        public bool IsPointOverLandingZone(Vector2 point, Sprite pandaSprite, LandingZone zone, int errorMargin) {
            var zoneRect = zone.Sprite.ScreenBounds;
            var pointInPandaSpriteLand = pandaSprite.PointToScreen(point);
            // Only X is tested, inclusively and widened by errorMargin on both sides: a zone
            // spanning 100 to 160 with margin 5 accepts 95 through 165.
            return zoneRect.Left - errorMargin <= pointInPandaSpriteLand.X && pointInPandaSpriteLand.X <= zoneRect.Right + errorMargin;
        }
    }
}
