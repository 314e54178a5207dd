using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace GameLibrary.Layers
{
    public class BlurEffect : SimpleEffect
    {
        /// <summary>
        /// Private constructor to force user to call the Apply() function
        /// which adds the neccesaray shaders to do the blur.
        /// </summary>
        /// <param name="content">Global effect factory</param>
        private BlurEffect(ContentManager content, string assetName) : base(content.Load<Effect>(assetName)) { }

        /// <param name="content">Global effect factory</param>
        /// <param name="effects">Effects list to add blur effect to</param>
        /// <param name="iterations">Number of horizontal/vertical iterations to perform</param>
        public static void Apply(ContentManager content, List<ILayerEffect> effects, int iterations = 1)
        {
            // The same two instances are added on every pass, horizontal before vertical, so
            // iterations 3 gives h,v,h,v,h,v. Zero or negative adds nothing, but both shaders are
            // still loaded.
            var hblur = new BlurEffect(content, "FX/hblur");
            var vblur = new BlurEffect(content, "FX/vblur");

            for (int i = 0; i < iterations; i++)
            {
                effects.Add(hblur);
                effects.Add(vblur);
            }
        }
    }
}
