/*
 * Owns the terrain for the current level and answers draw, collision and landing-score queries by
 * delegating to a surface-data object. Calls must run in this order: construct, then Initialize
 * with the graphics manager, then LoadContent, which preloads the tiles, surface bitmaps and
 * landing-zone textures for every level of the game. Reset comes next and builds fractal or bitmap
 * surface data for one level; until it runs, m_data is unset and every draw or collision call
 * needs it. GetScoreFromFeet decides whether a landing scores by checking both feet against a
 * single landing zone.
 */
using System.Collections.Generic;
using System.Linq;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyDataTypes;

namespace LunarPanda.Objects
{
    public class LunarSurface : ILandingTarget
    {
        /// <summary>
        /// Score values named for normal and easy zones.
        /// </summary>
        public const int NormalScore = 10;
        public const int EasyScore = 5;

        readonly IGame m_theGame;

        GraphicsDeviceManager m_graphics;
        
        SpriteFont m_font;

        /// <summary>
        /// Keyed by the bare surface asset name that Reset looks up, loaded from SurfaceBitmaps.
        /// </summary>
        Dictionary<string, Texture2D> m_bitmapSurfaceTextures;

        LunarSurfaceData m_data;

        #region Initialization

        public LunarSurface(IGame theGame)
        {
            m_theGame = theGame;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            m_graphics = graphics;
        }

        List<Texture2D> m_landingZoneTextures; 

        public void LoadContent(ResourceManager resourceManager)
        {
            m_font = resourceManager.Load<SpriteFont>("Fonts/Moire16");

            //load the tile textures and store them
            var levels = m_theGame.Levels;

            // Distinct loads each shared tile asset only once, under the same path that Reset
            // later builds.
            foreach (var assetName in levels.Select(o => o.LunarTextureAsset).Distinct())
            {
                var tileAsset = @"SurfaceTiles/" + assetName;

                resourceManager.Load<Texture2D>(tileAsset);
                LunarSurfaceData.CreateTile(tileAsset);
            }

            m_bitmapSurfaceTextures = new Dictionary<string, Texture2D>();
            // Levels with no bitmap data and empty names are skipped; Distinct runs before Add,
            // since Dictionary.Add throws on a duplicate key.
            foreach (var assetName in levels.Where(o => o.BitmapSurfaceData != null)
                                            .Select(o => o.BitmapSurfaceData.SurfaceAsset)
                                            .Distinct()
                                            .Where(o => !string.IsNullOrEmpty(o)))
            {
                m_bitmapSurfaceTextures.Add(assetName, resourceManager.Load<Texture2D>(@"SurfaceBitmaps/" + assetName));
            }

            //load the landing zones textures
            m_landingZoneTextures = new List<Texture2D>(2)
            {
                resourceManager.Load<Texture2D>("landingZoneEasy"), 
                resourceManager.Load<Texture2D>("landingZoneNormal"), 
            }; 
        }

        public void Reset(LevelData levelData)
        {
            var tileAsset = @"SurfaceTiles/" + levelData.LunarTextureAsset;
            
            // Fractal data takes precedence. Otherwise the level must have bitmap data whose asset
            // was loaded in LoadContent, or the lookup throws.
            if (levelData.FractalSurfaceData != null)
            {
                m_data = new FractalSurfaceData(m_graphics, tileAsset, m_font,
                                                m_landingZoneTextures, levelData.FractalSurfaceData);
            }
            else
            {
                m_data = new BitmapSurfaceData(m_graphics, m_bitmapSurfaceTextures[levelData.BitmapSurfaceData.SurfaceAsset],
                                                tileAsset, m_font, m_landingZoneTextures);
            }

            // Collision data is generated again on each Reset for the new surface sprite.
            m_data.Sprite.PreGenerateCollisionData();
        }

        #endregion

        #region Drawing

        public void DrawSurface(SpriteBatch spriteBatch, float backgroundScroll)
        {
            m_data.DrawSurface(spriteBatch, backgroundScroll);
        }
        
        public void DrawLandingZones(SpriteBatch spriteBatch, float backgroundScroll)
        {
            m_data.DrawLandingZones(spriteBatch, backgroundScroll);
        }

        #endregion

        #region Collisions

        public Sprite GetSprite()
        {
            return m_data.Sprite;
        }
        
        /// <summary>
        /// A landing-zone hit short-circuits the terrain check; the method returns true for either
        /// kind of contact and reports which kind through the out parameter.
        /// </summary>
        public bool CollidesWith(Sprite sprite, out bool hitLandingZone)
        {
            hitLandingZone = m_data.LandingZoneCollidesWith(sprite);
            return hitLandingZone || sprite.CollidesWith(m_data.Sprite);
        }
        
        public int GetScoreFromFeet(Sprite pandaSprite, Vector2 leftFoot, Vector2 rightFoot)
        {
            // Each foot yields the zone under it, or null; the panda sprite goes with each point.
            var leftFootZone = m_data.LandingZoneAtPoint(leftFoot, pandaSprite);
            var rightFootZone = m_data.LandingZoneAtPoint(rightFoot, pandaSprite);

            //could be a gap in between them, so just want to deal with the first valid one they come across
            var landingZone = leftFootZone ?? rightFootZone;

            if(landingZone == null)
                return 0; // crashed

            // Both feet on different zones means they straddle a gap, which counts as a crash.
            if (leftFootZone != null && rightFootZone != null)
            {
                //we know there's a gap, so return crashed
                if (leftFootZone != rightFootZone)
                    return 0;
            }

            //the landing zone point we came across first is the one we'll use for testing all points against
            var leftFootCoveredOnLandingZone = m_data.IsPointOverLandingZone(leftFoot, pandaSprite, landingZone, 3);
            // Both feet are tested against the same chosen zone with the value 3 as the last
            // argument; with only the left foot on zone A, the right foot must still pass the test
            // against A.
            var rightFootCoveredOnLandingZone = m_data.IsPointOverLandingZone(rightFoot, pandaSprite, landingZone, 3);

            if(!leftFootCoveredOnLandingZone || !rightFootCoveredOnLandingZone)
                return 0;

            return landingZone.Score;
        }

        /// <summary>
        /// Squared distances avoid square roots while still finding the nearest zone centre; with
        /// no zones the result stays float.MaxValue.
        /// </summary>
        public float DistanceFromLandingZoneSquared(Vector2 origin)
        {
            var minDistanceSquared = float.MaxValue;

            foreach (var landingZone in m_data.LandingZones)
            {
                var bounds = landingZone.Sprite.ScreenBounds;
                var zoneCenter = new Vector2(bounds.Center.X, bounds.Center.Y);
                minDistanceSquared = System.Math.Min(Vector2.DistanceSquared(zoneCenter, origin), minDistanceSquared);
            }
            return minDistanceSquared;
        }

        #endregion
    }
}
