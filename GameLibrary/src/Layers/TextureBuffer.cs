namespace GameLibrary.Layers
{
using Microsoft.Xna.Framework;

  public class TextureBuffer
  {
    protected int m_bufferWidth;
    private int m_bufferHeight;
    private Color[] m_colors;

    public void SetSize(int width, int height)
    {
      // A new size gets a new array, so the whole array always matches the texture's data.
      if (m_colors == null || m_bufferWidth != width || m_bufferHeight != height)
      {
        m_colors = new Color[width * height];
        m_bufferWidth = width;
        m_bufferHeight = height;
      }
    }

    public Color[] Buffer { get { return m_colors; } }

    public int GetIndexFromCoord(int x, int y)
    {
      // The stride is the width of the last SetSize.
      return y * m_bufferWidth + x;
    }
  }
}
