using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    public static class Texture2DExtensions
    {
        /// <summary>
        /// Creates a Texture2D without color masking.
        /// 
        /// This is necessary because Video sourced textures 
        /// cannot be updated due to alpha masking.
        /// </summary>
        /// <example>
        /// The alpha masking is periodically setting HDR (where R, G, or B > 1.0) to white.
        /// </example>
        /// <remarks>
        /// See http://forums.create.msdn.com/forums/p/101867/638916.aspx.
        /// </remarks>
        /// <param name="sourceTexture"></param>
        /// <returns></returns>
        public static Texture2D CreateFixedTexture2D(this Texture2D sourceTexture)
        {
            // The new texture uses the default Color format and belongs to the caller, independent
            // of the source.
            var texture = new Texture2D(sourceTexture.GraphicsDevice, sourceTexture.Width, sourceTexture.Height);

            // The copy goes through Color, so the source format must have 32 bits per pixel for
            // GetData to accept this array.
            var data = new Color[texture.Width * texture.Height];
            sourceTexture.GetData(data);
            texture.SetData(data);

            return texture;
        }
    }
}
