/*
 * Builds a lunar surface sprite from a level bitmap that must be as wide as the screen. The
 * bitmap's opaque pixels are first written to the stencil buffer of an offscreen target. The moon
 * texture is then tiled only where that stencil is set, and the result is copied into the sprite.
 * Afterwards the same bitmap is scanned for marker pixels: pure red adds easy-score landing zones
 * with the first zone texture, and pure lime adds normal-score zones with the second. The stencil
 * pass must come before the tiling pass, and both use the shared alpha-test effect.
 */
namespace LunarPanda.Objects {
    using System;
    using System.Collections.Generic;

    using GameLibrary;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class BitmapSurfaceData : LunarSurfaceData {
        public BitmapSurfaceData(
            GraphicsDeviceManager graphics,
            Texture2D customSurfaceTexture,
            string moonTextureAsset,
            SpriteFont font,
            List<Texture2D> landingZoneTextures)
            : base(graphics) {
            if (customSurfaceTexture.Width != m_graphics.PreferredBackBufferWidth) {
                throw new ArgumentException("Custom surface texture width must match the screen.", "customSurfaceTexture");
            }
            var device = m_graphics.GraphicsDevice;
            var target = new RenderTarget2D(device, customSurfaceTexture.Width, customSurfaceTexture.Height,
                                            false, SurfaceFormat.Color,
                                            DepthFormat.Depth24Stencil8);
            using (var spriteBatch = new SpriteBatch(device)) {
                device.SetRenderTarget(target);
                try {
                    // Clears colour to transparent and every stencil value to 0, so only pixels
                    // drawn by the stencil pass end up at 1; the depth value is ignored because
                    // depth is not cleared.
                    device.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);
                    // A custom effect replaces SpriteBatch's own transform, so this matrix maps
                    // pixel coordinates, with the origin at the top left, onto the target.
                    var projection = Matrix.CreateOrthographicOffCenter(0, customSurfaceTexture.Width, customSurfaceTexture.Height, 0, 0, 1);
                    var alphaEffect = new AlphaTestEffect(graphics.GraphicsDevice) {Projection = projection};

                    DrawSurfaceAsStencil(spriteBatch, customSurfaceTexture, alphaEffect);
                    DrawTiledMoonTexture(spriteBatch, moonTextureAsset, customSurfaceTexture.Width, customSurfaceTexture.Height, alphaEffect);
                    alphaEffect.Dispose();
                }
                finally {
                    // Restores the back buffer even if drawing throws, so later frames do not
                    // render into the offscreen target.
                    device.SetRenderTarget(null);
                }
            }
            Sprite = new Sprite(target.CreateFixedTexture2D());
            // The sprite has its own copy, so the full-screen target is released.
            target.Dispose();
            CreateLandingZones(customSurfaceTexture, font, landingZoneTextures);
        }

        private void CreateLandingZones(Texture2D customSurfaceTexture, SpriteFont font, IList<Texture2D> landingZoneTextures) {
            var buffer = new Color[customSurfaceTexture.Width*customSurfaceTexture.Height];
            customSurfaceTexture.GetData(buffer);
            const int scale = 1;
            for (var y = 0; y < customSurfaceTexture.Height; y += scale) {
                for (var x = 0; x < customSurfaceTexture.Width; x += scale) {
                    var bufferPixel = buffer[x + y*customSurfaceTexture.Width];
                    var isRed = bufferPixel == Color.Red;
                    if (isRed || bufferPixel == Color.Lime) {
                        // Y is flipped so zone locations count up from the bottom of the bitmap.
                        // Exact equality means only fully opaque pure red or lime match, and each
                        // matching pixel adds its own zone.
                        var location = new Vector2(x, customSurfaceTexture.Height - y);
                        if (isRed)
                            LandingZones.Add(new LandingZone(m_graphics, LunarSurface.EasyScore, location, font, new Sprite(landingZoneTextures[0])));
                        else
                            LandingZones.Add(new LandingZone(m_graphics, LunarSurface.NormalScore, location, font, new Sprite(landingZoneTextures[1])));
                    }
                }
            }
        }

        /// <summary>
        /// Tiles the moon texture across the render target, limited by the
        /// stencil that was written from the surface texture.
        /// </summary>
        private static void DrawTiledMoonTexture(SpriteBatch spriteBatch, string moonTextureAsset, int width, int height, AlphaTestEffect alphaTestEffect) {
            // LessEqual with reference 1 passes where 1 is at most the stored value, which after
            // the clear and the stencil pass means only where the surface bitmap was drawn.
            var stencilState = new DepthStencilState {
                StencilEnable = true,
                StencilFunction = CompareFunction.LessEqual,
                StencilPass = StencilOperation.Keep,
                ReferenceStencil = 1,
                DepthBufferEnable = false
            };
            var moonTexture = TheGame.Instance.ResourceManager.Get<Texture2D>(moonTextureAsset);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, stencilState, null, alphaTestEffect);
            // At the 0.25 tile factor a 512-pixel texture covers 128 pixels per tile; the last row
            // and column may run past the target edge and are clipped there.
            var destination = new Rectangle(0, 0, (int) (moonTexture.Width*TileSizeFactor), (int) (moonTexture.Height*TileSizeFactor));
            for (var column = 0; column < width; column += destination.Width) {
                for (var row = 0; row < height; row += destination.Height) {
                    destination.Location = new Point(column, row);
                    spriteBatch.Draw(moonTexture, destination, Color.White);
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draw the surface texture to the stencil buffer.
        /// DepthStencilState.StencilPass = StencilOperation.Replace
        /// DepthStencilState.ReferenceStencil = 1
        /// </summary>
        private static void DrawSurfaceAsStencil(SpriteBatch spriteBatch, Texture2D customSurfaceTexture, AlphaTestEffect alphaTestEffect) {
            // Only pixels that pass the alpha-test effect reach the stencil, so transparent areas
            // of the bitmap stay at 0 and the mask follows the bitmap's shape.
            var stencilState = new DepthStencilState {
                StencilEnable = true,
                StencilFunction = CompareFunction.Always,
                StencilPass = StencilOperation.Replace, // replace stencil with mask
                ReferenceStencil = 1, // opaque pixels in mask become 1
                DepthBufferEnable = false,
            };
            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, stencilState, null, alphaTestEffect);
            spriteBatch.Draw(customSurfaceTexture, new Rectangle(0, 0, customSurfaceTexture.Width, customSurfaceTexture.Height), Color.White);
            spriteBatch.End();
        }
    }
}
