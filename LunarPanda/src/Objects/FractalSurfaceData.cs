/*
 * Generates a random moon surface from a seeded fractal line, marks level runs on it as easy or
 * normal landing zones, and renders it into a tiled texture. The constructor keeps a fixed order:
 * CreateSurfacePoints fills m_points, BuildRandomZoneMap reads their spacing, ApplyZoneMapToPoints
 * flattens the chosen runs, a landing zone is placed at the start of each run, and CreateTexture
 * draws the final points. m_points holds texture coordinates with Y growing downward. Every random
 * choice draws from one Random seeded by the level data, so a given seed and screen size reproduce
 * the same surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyDataTypes;

namespace LunarPanda.Objects
{
    internal class FractalSurfaceData : LunarSurfaceData
    {
        /// <summary>
        /// Minimum horizontal span that stops midpoint subdivision, and also the number of rows of
        /// solid ground kept below the lowest valley.
        /// </summary>
        private const int GroundMargin = 20;

        private readonly int m_easyZoneCount;
        private readonly int m_normalZoneCount;
        private readonly string m_zoneMap;
        /// <summary>
        /// One point per subdivision step, with X in pixels from the left edge and Y in texture
        /// rows from the top; ApplyZoneMapToPoints rewrites it.
        /// </summary>
        private List<Vector2> m_points;


        private readonly Random m_random;

        public FractalSurfaceData(GraphicsDeviceManager graphics, string moonTextureAsset, SpriteFont font,
            IList<Texture2D> landingZoneTextures, MyDataTypes.FractalSurfaceData fractalData)
            : base(graphics)
        {
            m_random = new Random(fractalData.Seed);
            m_easyZoneCount = fractalData.EasyZoneCount;
            m_normalZoneCount = fractalData.NormalZoneCount;

            var surfaceHeight = CreateSurfacePoints(fractalData.Smoothness);
            m_zoneMap = BuildRandomZoneMap();
            ApplyZoneMapToPoints(m_zoneMap);

            // A run starts where a character differs from the one before it, so each run of 'E' or
            // 'N' adds exactly one landing zone at its first point; index 0 is never part of a
            // run.
            for (var i = 1; i < m_zoneMap.Length; ++i)
            {
                // surfaceHeight minus the row turns it back into a height above the texture
                // bottom, e.g. row 160 with surfaceHeight 180 gives 20.
                var landingZonePoint = new Vector2(m_points[i].X, surfaceHeight - m_points[i].Y);

                if (m_zoneMap[i] == 'E' && m_zoneMap[i - 1] != 'E')
                {
                    LandingZones.Add(new LandingZone(m_graphics, LunarSurface.EasyScore, landingZonePoint, font, new Sprite(landingZoneTextures[0])));
                }

                if (m_zoneMap[i] == 'N' && m_zoneMap[i - 1] != 'N')
                {
                    LandingZones.Add(new LandingZone(m_graphics, LunarSurface.NormalScore, landingZonePoint, font, new Sprite(landingZoneTextures[1])));
                }
            }

            // The texture has surfaceHeight + 1 rows, and the fill runs from each surface point
            // down to its last row.
            Sprite = new Sprite(CreateTexture(surfaceHeight + 1, CreateTile(moonTextureAsset)));
        }

        private void ApplyZoneMapToPoints(string zoneMap)
        {
            // perturb the surface points so that the zones always have flat surface
            for (var i = 1; i < zoneMap.Length; ++i)
            {
                if (zoneMap[i] == ' ')
                    continue;

                // Each non-space character levels the following point to its own height, so a run
                // of n characters leaves n + 1 points at one Y and n flat segments; runs end at
                // least two characters before the end of the map, which keeps i + 1 in range.
                m_points[i + 1] = new Vector2(m_points[i + 1].X, m_points[i].Y);
            }
        }

        private string BuildRandomZoneMap()
        {
            // Characters per zone is the flat width divided by the spacing of the first two
            // points, plus 0.5, then rounded; e.g. a width of 50 with points 20 apart gives
            // Round(3.0) = 3 characters, which level 60 pixels.
            var charsPerZoneEasy = (int)Math.Round(LandingZone.EasyFlatWidth / (m_points[1].X - m_points[0].X) + 0.5f);
            var charsPerZoneNormal = (int)Math.Round(LandingZone.FlatWidth / (m_points[1].X - m_points[0].X) + 0.5f);

            string zoneMap;
            do
            {
                // Each attempt starts blank. Later runs may overwrite or merge with earlier ones,
                // and such maps fail the checks below and are generated again.
                zoneMap = new string(' ', m_points.Count);

                // generate random group of easy characters, but not touching the the edges
                for (var i = 0; i < m_easyZoneCount; ++i)
                {
                    // Next excludes its upper bound, so a run starts at index 1 or later and ends
                    // no later than Length - 4.
                    var startIndex = m_random.Next(1, zoneMap.Length - charsPerZoneEasy - 2);
                    zoneMap = zoneMap.Remove(startIndex, charsPerZoneEasy).Insert(startIndex, new string('E', charsPerZoneEasy));
                }

                // generate random group of normal characters, but not touching the the edges
                for (var i = 0; i < m_normalZoneCount; ++i)
                {
                    var startIndex = m_random.Next(1, zoneMap.Length - charsPerZoneNormal - 2);
                    zoneMap = zoneMap.Remove(startIndex, charsPerZoneNormal).Insert(startIndex, new string('N', charsPerZoneNormal));
                }
            } while (zoneMap.Contains("EN") || zoneMap.Contains("NE") || // no neighboring zones
                    !IsZoneMapValidForType(zoneMap, 'E', charsPerZoneEasy, m_easyZoneCount) || // correct number of zones want
                    !IsZoneMapValidForType(zoneMap, 'N', charsPerZoneNormal, m_normalZoneCount));

            return zoneMap;
        }

        /// <summary>
        /// Splits the map on spaces into runs and keeps those starting with the given type; because
        /// the caller already rejects mixed runs, the map passes only with exactly the required
        /// number of runs, each of the required length. E.g. " EEE  NN " checked for 'E', 3, 1
        /// keeps ["EEE"] and passes.
        /// </summary>
        private static bool IsZoneMapValidForType(string flatMap, char type, int requiredCharCount, int requiredZoneCount)
        {
            var groups = flatMap.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(o => o[0] == type).ToList();
            return groups.Count == requiredZoneCount && groups.All(o => o.Length == requiredCharCount);
        }

        /// <summary>
        /// Creates the surface as a series of points. Adjusted for the preferred configuration.
        /// </summary>
        /// <param name="smoothness">The smoothness of the surface. If the number is lower than 0.1, then a random smoothness is generated.</param>
        private int CreateSurfacePoints(float smoothness)
        {
            var points = new LinkedList<Vector2>();

            // The end points sit at the far left and far right columns, each with a random height
            // in [0, height / 8).
            points.AddFirst(new LinkedListNode<Vector2>(new Vector2(0, GetRandomEndPointY())));
            points.AddLast(new LinkedListNode<Vector2>(new Vector2(m_graphics.PreferredBackBufferWidth - 1, GetRandomEndPointY())));
            if (smoothness < 0.1)
            {
                // Next(5, 8) returns 5, 6 or 7, so the fallback smoothness is 0.5, 0.6 or 0.7.
                smoothness = m_random.Next(5, 8) / 10f;
            }

            // With a 1280-pixel back buffer, the span of 1279 halves six times to about 19.98,
            // which is under GroundMargin, giving 65 points.
            IterateMidPoint(points, points.First, points.Last, m_graphics.PreferredBackBufferHeight / 8f, smoothness);

            // find height surface should be clipped at
            var preferedInterestHeight = m_random.Next(m_graphics.PreferredBackBufferHeight / 5, m_graphics.PreferredBackBufferHeight / 4);
            var interestHeight = points.Max(o => o.Y) - points.Min(o => o.Y);
            // Scales the relief so the peak-to-valley height equals a random target in [height /
            // 5, height / 4).
            var adjustmentScalar = preferedInterestHeight / interestHeight;
            var processedPoints = points.Select(o => new Vector2(o.X, o.Y * adjustmentScalar)).ToList();
            var surfaceHeight = preferedInterestHeight + GroundMargin;

            var lowestY = processedPoints.Min(o => o.Y);
            // Flips the points to texture rows: the lowest scaled point lands on row
            // preferedInterestHeight and the highest on row 0. E.g. a target of 160 gives a
            // surfaceHeight of 180, leaving 20 rows of ground under the deepest valley. X is
            // truncated to whole pixels.
            m_points = processedPoints.Select(o => new Vector2((int)o.X, surfaceHeight - (int)(o.Y - lowestY + GroundMargin))).ToList();

            return surfaceHeight;
        }

        /// <summary>
        /// Creates a bitmap, showing the moon. Filling the gap using a tile.
        /// </summary>
        private Texture2D CreateTexture(int surfaceHeight, Tile moonTile)
        {
            var myTexture = new Texture2D(m_graphics.GraphicsDevice, m_graphics.PreferredBackBufferWidth, surfaceHeight);

            // The buffer starts fully transparent, and pixels above the surface line stay that
            // way.
            var buf = new Color[myTexture.Width * myTexture.Height];
            // Neighbouring segments share an end column, which both of them draw.
            for (var i = 0; i < m_points.Count - 1; i++)
            {
                FillBelowLine(buf, myTexture, (int)m_points[i].X, (int)m_points[i].Y, (int)m_points[i + 1].X, (int)m_points[i + 1].Y, moonTile);
            }

            myTexture.SetData(buf);

            return myTexture;
        }

        private float GetRandomEndPointY()
        {
            return m_random.Next(0, (int)(m_graphics.PreferredBackBufferHeight / 8f));
        }
        private void IterateMidPoint(LinkedList<Vector2> points, LinkedListNode<Vector2> node1, LinkedListNode<Vector2> node2, float maxDelta, float smoothness)
        {
            // Subdivision stops once the span is under GroundMargin pixels, which bounds the
            // recursion depth and sets the point spacing.
            if (node2.Value.X - node1.Value.X < GroundMargin)
            {
                return;
            }

            var midPoint = GetMidPoint(node1.Value, node2.Value);

            // Next(-100, 100) yields -100 to 99, so the midpoint moves by up to maxDelta in either
            // direction.
            var midPointYOffset = m_random.Next(-100, 100) / 100f;
            midPoint.Y += midPointYOffset * maxDelta;

            points.AddAfter(node1, midPoint);
            var middleNode = points.Find(midPoint);
            // Each level shrinks the displacement by 2^-smoothness, about 0.71 for a smoothness of
            // 0.5, so larger values give smoother ground.
            maxDelta = maxDelta * (float)Math.Pow(2, -smoothness);

            // Each insertion lands between its two parent nodes, so the list stays ordered by X
            // while both halves recurse with the smaller displacement.
            IterateMidPoint(points, node1, middleNode, maxDelta, smoothness);
            IterateMidPoint(points, middleNode, node2, maxDelta, smoothness);
        }

        private static Vector2 GetMidPoint(Vector2 p1, Vector2 p2)
        {
            var midX = p1.X + (p2.X - p1.X) / 2;
            var midY = p1.Y + (p2.Y - p1.Y) / 2;
            return new Vector2(midX, midY);
        }

        private static void FillBelowLine(IList<Color> buffer, Texture2D myTexture, int x1, int y1, int x2, int y2, Tile tile)
        {
            // fill the points, below the line
            double y = y1;
            // y advances by the slope once per column instead of being recomputed, starting
            // exactly at y1.
            var slope = (double)(y2 - y1) / (x2 - x1);
            for (var x = x1; x <= x2; x++)
            {
                var intY = (int)(y + 0.5);
                // Every pixel from the rounded line height down to the bottom row is filled from
                // the tile.
                for (var j = intY; j < myTexture.Height; j++)
                {
                    SetPixelUsingTile(buffer, myTexture, x, j, tile);
                }

                // The top pixel then gets an alpha taken from the fractional part of y to soften
                // the edge; e.g. y = 10.25 fills from row 10 and sets that row's alpha to 63.
                SetPixelOpacity(buffer, myTexture, x, intY, (byte)(Math.Abs(y - (int)y) * 255));
                y += slope;
            }
        }

        private static void SetPixelOpacity(IList<Color> buffer, Texture2D myTexture, int x, int y, byte i)
        {
            // Only the alpha channel changes; coordinates off the texture read as transparent.
            var pixel = GetPixel(buffer, myTexture, x, y);
            pixel.A = i;
            SetPixel(buffer, myTexture, x, y, pixel);
        }

        private static Color GetPixel(IList<Color> buffer, Texture2D myTexture, int x, int y)
        {
            // Coordinates out of range return transparent instead of indexing the row-major
            // buffer.
            if (x < 0 || x >= myTexture.Width)
            {
                return Color.Transparent;
            }

            if (y < 0 || y >= myTexture.Height)
            {
                return Color.Transparent;
            }

            return buffer[x + myTexture.Width * y];
        }
    }
}
