/*
 * Layer that draws one texture at its own size, tinted by its opacity, with helpers to pin it to
 * its parent's right or bottom edge.
 */
namespace GameLibrary.Layers
{
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

  public class TextureLayer : Layer
  {
    private readonly Texture2D m_texture;

    public TextureLayer(Texture2D texture) :
      base(texture.GraphicsDevice, texture.Width, texture.Height)
    {
      m_texture = texture;
    }

    protected override void DrawImpl(SpriteBatch spriteBatch)
    {
      spriteBatch.Begin();
      spriteBatch.Draw(m_texture, Vector2.Zero, CreateWhite(Opacity));
      spriteBatch.End();
    }

    public void AlignRight()
    {
      // Needs Parent set. A parent at Left 0 and 800 wide with a 200 wide texture gives Left 600.
      Left = Parent.Left + Parent.Width - Width;
    }

    public void AlignBottom()
    {
      Top = Parent.Top + Parent.Height - Height;
    }
  }
}
