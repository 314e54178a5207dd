/*
 * Maps frame names to source rectangles on one texture. A sheet comes from a texture plus a
 * companion map asset, from a whole texture as one frame, or from vertically stacked equal frames.
 * Callers read frames by position through the integer indexer, which snapshots the key order on
 * first use.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
	public class SpriteSheet
	{
		public Texture2D Sheet { get; private set; }
        private Dictionary<string, Rectangle> Map { get; set; }
        
        private string[] m_nameList;
        
        private readonly string m_assetName;

		public SpriteSheet(ResourceManager resourceManager, string sheetAsset)
        {
            Sheet = resourceManager.Load<Texture2D>(sheetAsset);
            // The map asset name is the sheet name with Map appended, so Hero loads Hero and
            // HeroMap.
            Map = resourceManager.Load<Dictionary<string, Rectangle>>(sheetAsset + "Map");
            m_assetName = sheetAsset;
		}

        public SpriteSheet(Texture2D texture)
        {
            Sheet = texture;
            // A raw texture becomes a one-frame sheet whose only key is "0".
            Map = new Dictionary<string, Rectangle> {{"0", new Rectangle(0, 0, texture.Width, texture.Height)}};
        }

        public override string ToString()
	    {
            return string.Format("[SpriteSheet: {0}]", m_assetName ?? "<Unnamed>");
	    }

	    public Rectangle this[int index]
	    {
	        get
	        {
                // Keys are cached on first access, so frames added to Map afterwards cannot be
                // reached by index.
                if (m_nameList == null)
                    m_nameList = Map.Keys.ToArray();

	            return Map[m_nameList[index]];
	        }
	    }

        public static SpriteSheet FromStackedFrames(Texture2D textureSheet, int frameCount)
        {
            // Integer division: a 100-pixel-tall texture in 3 frames gives 33-pixel frames and
            // leaves the last row unused. A frameCount of zero throws DivideByZeroException.
            var frameHeight = textureSheet.Height / frameCount;

            // Replaces the single-frame map the constructor built, so only the stacked frames
            // remain.
            var spriteSheet = new SpriteSheet(textureSheet) { Map = new Dictionary<string, Rectangle>() };

            for (var i = 0; i < frameCount; i++)
            {
                spriteSheet.Map.Add(i.ToString(), new Rectangle(0, frameHeight * i, textureSheet.Width, frameHeight));
            }

            return spriteSheet;
        }

        public int Count
        {
            get { return Map.Count; }
        }
	}
}
