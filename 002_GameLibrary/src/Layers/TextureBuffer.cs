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
      // Grows only; a smaller request keeps the old array and its stride.
      if (m_colors == null || m_bufferWidth < width || m_bufferHeight < height)
      {
        m_colors = new Color[width * height];
        m_bufferWidth = width;
        m_bufferHeight = height;
      }
    }

    public Color[] Buffer { get { return m_colors; } }

    public int GetIndexFromCoord(int x, int y)
    {
      // Uses the stored stride, which can exceed the current texture width after a shrink.
      return y * m_bufferWidth + x;
    }
  }
}
