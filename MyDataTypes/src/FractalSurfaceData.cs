/*
 * Holds a level surface's seed, smoothness and two zone counts as read from content data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace MyDataTypes
{
    public class FractalSurfaceData
    {
        public int Seed { get; set; }

        /// <summary>
        /// If the content leaves Smoothness out, it keeps the float default of zero.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Smoothness { get; set; }

        public int EasyZoneCount { get; set; }
        public int NormalZoneCount { get; set; }
    }
}
