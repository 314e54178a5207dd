/*
 * Binds a render target for the lifetime of a using block and restores the device's previous
 * bindings on Dispose. A static flag allows only one such scope at a time across all instances, so
 * constructing a second before the first is disposed throws.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    public class AutoRenderTarget : IDisposable
    {
        private readonly GraphicsDevice m_graphicsDevice;
        private readonly RenderTargetBinding[] m_originalTargets;

        private static bool s_isRenderTargetSet;

        public AutoRenderTarget(GraphicsDevice graphicsDevice, RenderTarget2D target) {
            if (s_isRenderTargetSet) {
                throw new InvalidOperationException("Nested render target detected.");
            }
            s_isRenderTargetSet = true;
            m_graphicsDevice = graphicsDevice;
            m_originalTargets = graphicsDevice.GetRenderTargets();
            m_graphicsDevice.SetRenderTarget(target);
        }

        public void Dispose() {
            m_graphicsDevice.SetRenderTargets(m_originalTargets);
            s_isRenderTargetSet = false;
        }
    }
}
