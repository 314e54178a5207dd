/*
 * Overlay console that shows the shared Logger's messages on a translucent background. It is
 * toggled with Scroll Lock and scrolled with Page Up, Page Down, Home and End. The scroll position
 * is a fractional line index kept between frames and truncated when drawing.
 */
namespace GameLibrary.Layers
{
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
  
  public class LoggerLayer : Layer
  {
    private readonly SpriteFont m_font;
    private readonly int m_screenLines;

    private double m_firstLine;
    private bool m_isVisible;
    private KeyboardState m_previousState;

    public LoggerLayer(GraphicsDevice graphicsDevice, int width, int height, SpriteFont font) : base(graphicsDevice, width, height)
    {
      m_font = font;
      // Integer division: a 600 pixel layer with 20 pixel line spacing shows 30 lines.
      m_screenLines = height / font.LineSpacing;
      m_previousState = Keyboard.GetState();
    }

    public override void Update(GameTime gameTime)
    {
      if (!IsUpdateable)
      {
        return;
      }

      base.Update(gameTime);

      KeyboardState current = Keyboard.GetState();
      try
      {
        // Toggle the screen by hitting the 'scroll lock' button.
        if (current.IsKeyDown(Keys.Scroll) && m_previousState.IsKeyUp(Keys.Scroll))
        {
          // Acting only when the key was up last frame toggles once per press, not every frame the
          // key is held.
          m_isVisible = !m_isVisible;
          if (m_isVisible == true)
          {
            this.ScrollToEnd();
          }
        }

        if (!m_isVisible)
          return;

        if (current.IsKeyDown(Keys.PageDown))
        {
          // Scrolls 20 lines per second. At 60 frames per second each frame adds about 0.33, so a
          // double keeps fractions that whole lines would lose.
          m_firstLine += gameTime.ElapsedGameTime.TotalSeconds * 20;
        }
        else if (current.IsKeyDown(Keys.PageUp))
        {
          m_firstLine = Math.Max(0, m_firstLine - gameTime.ElapsedGameTime.TotalSeconds * 20);
        }
        else if (current.IsKeyDown(Keys.Home))
        {
          this.ScrollToStart();
        }
        else if (current.IsKeyDown(Keys.End))
        {
          this.ScrollToEnd();
        }
      }
      finally
      {
        // Done in finally so the state is saved even when the hidden overlay returns early.
        m_previousState = current;
      }
    }

    private void ScrollToStart()
    {
      m_firstLine = 0;
    }

    private void ScrollToEnd()
    {
      m_firstLine = Math.Max(0, Logger.Instance.Messages.Count - m_screenLines);
    }

    protected override void DrawImpl(SpriteBatch spriteBatch)
    {
      if (!m_isVisible)
        return;

      m_graphicsDevice.Clear(new Color(0f, 0f, 0f, 0.6f));

      Vector2 offset = new Vector2(0, m_font.LineSpacing);

      var firstLine = (int)m_firstLine;
      int lineCounter = 0;
      spriteBatch.Begin();
      foreach (string line in Logger.Instance.Messages.Skip(firstLine).Take(m_screenLines))
      {
        spriteBatch.DrawString(m_font, line, offset * lineCounter++, Color.White);
      }
      spriteBatch.End();
    }
  }
}
