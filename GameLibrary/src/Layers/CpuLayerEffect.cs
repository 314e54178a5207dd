namespace GameLibrary.Layers
{
using Microsoft.Xna.Framework.Graphics;

  /// <summary>
  /// A layer effect that has to be performed on the CPU due to a lack of support
  /// in the API to perform the desired effect. Usually this is significantly slower 
  /// at rendering and not hardware accelerated. 
  /// </summary>
  public abstract class CpuLayerEffect : ILayerEffect
  {
    private readonly TextureBuffer m_sourceBuffer = new TextureBuffer();
    
    /// <summary>
    /// Method to be called after the source buffer has been filled. The code should modify the
    /// destination buffer.
    /// </summary>
    protected abstract void ModifyTexture(TextureBuffer sourceBuffer, TextureBuffer destBuffer, int width, int height);
                
    /// <summary>
    /// Apply the effect to a source texture and store the modified data in a destination texture.
    /// </summary>
    public void Apply(SpriteBatch spriteBatch, Texture2D source, Texture2D destination)
    {
      // The buffers are sized to the source, width * height, as the whole-array GetData and
      // SetData need.
      m_sourceBuffer.SetSize(source.Width, source.Height);
      m_destBuffer.SetSize(source.Width, source.Height);
      source.GetData(m_sourceBuffer.Buffer);
      ModifyTexture(m_sourceBuffer, m_destBuffer, source.Width, source.Height);
      // The render target is unbound before SetData, since the destination may be the current
      // render target.
      spriteBatch.GraphicsDevice.SetRenderTarget(null);
      destination.SetData(m_destBuffer.Buffer);
    }

    private readonly TextureBuffer m_destBuffer = new TextureBuffer();
  }
}
