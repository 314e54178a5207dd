/*
 * Menu text that can be selected. Selection drives an animated scale value that brightens the
 * text, and a wobbling variant also rotates and grows the text around its centre. Update records
 * the time of its first call and turns the time elapsed since then into m_animValue, which
 * advances by one every 2000 ms for the rotation to use.
 */
namespace GameLibrary.UI
{
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class FocusableText : DisplayText, IFocusableText
  {
    // Pulse period in milliseconds.
    private readonly int m_periodMs;

    protected readonly AnimatedScale m_animatedScale = new AnimatedScale(150);

    private bool m_isSelected;
    private bool m_firstCall;
    private double m_startTimeElapsedMs;

    protected float m_animValue;

    public FocusableText(SpriteFont font, string s, int x, int y) : base(font, s, x, y)
    {
      m_firstCall = true;
      m_periodMs = 2000;
    }

    public FocusableText(SpriteFont font, string s) : this(font, s, 0, 0)
    {
    }

    public override bool IsSelected
    {
      get { return m_isSelected; }
      set
      {
        if (m_isSelected == value)
        {
          return;
        }

        // If this text cannot be selected, go away.
        if (!m_canSelect)
        {
          // Text that cannot be selected refuses to become selected but can still be deselected,
          // which the CanSelect setter relies on.
          if (value)
          {
            return;
          }
        }

        m_isSelected = value;
        if (m_isSelected)
        {
          m_animatedScale.ToUpper();
        }
        else
        {
          m_animatedScale.ToLower();
        }
      }
    }

    private bool m_canSelect = true;
    public override bool CanSelect
    {
      get { return m_canSelect; }
      set
      {
        if (m_canSelect == value)
          return;
        m_canSelect = value;
        if (!m_canSelect)
        {
          IsSelected = false;
        }
      }
    }

    public override void Update(GameTime gameTime)
    {
      if (!IsUpdateable)
      {
        return;
      }

      if (m_firstCall == true)
      {
        m_firstCall = false;
        m_startTimeElapsedMs = gameTime.TotalGameTime.TotalMilliseconds;
      }

      // Example: 3000 ms after the first update gives 1.5, one and a half periods.
      m_animValue = (float)((gameTime.TotalGameTime.TotalMilliseconds - m_startTimeElapsedMs) / m_periodMs);

      m_animatedScale.Update(gameTime);
    }

    protected virtual float GetScale()
    {
      return 1;
    }

    public override void Draw(SpriteBatch spriteBatch, int xOffset, int yOffset)
    {
      if (!IsVisible)
      {
        return;
      }

      // Selectable text with a scale value of 0 draws at half brightness, and at a value of 1 at
      // full brightness. Unselectable text is divided by 6 instead, so a value of 0 gives one
      // sixth.
      float multiplier = (1 + m_animatedScale.Value) / (CanSelect ? 2f : 6f);
      var c = new Color(Color.ToVector3() * multiplier);

      spriteBatch.DrawString(Font, Text, new Vector2(Left + xOffset, Top + yOffset), c, GetRotation(), m_localOrigin, GetScale(), SpriteEffects.None, 0);
    }

    protected virtual float GetRotation() { return 0f; }
  }

  public class WobblingFocusableText : FocusableText
  {
    private bool m_center;
    
    public WobblingFocusableText(SpriteFont font, string s, int x, int y) : base(font, s, x, y)
    {
      // m_center starts false, so this assignment runs the setter and centres the origin.
      Center = true;
    }

    public bool Center
    {
      get
      {
        return m_center;
      }
      set
      {
        if (m_center == value)
        {
          return;
        }
        m_center = value;
        UpdateOrigin();
      }
    }

    protected override void UpdateOrigin()
    {
      if (Center)
      {
        SetOffsetToCenterText();
      }
      else
      {
        m_localOrigin = Vector2.Zero;
      }
    }

    private void SetOffsetToCenterText()
    {
      // An origin at the text's middle makes rotation and scale pivot on its centre.
      m_localOrigin = new Vector2(Width / 2f, Height / 2f);
    }

    protected override float GetRotation()
    {
      // One full sine swing per unit of m_animValue, with an amplitude of 0.1 radians times the
      // animated value, so the text does not rotate when that value is 0.
      return (float)Math.Sin(MathHelper.ToRadians(m_animValue * 360)) * 0.1f * m_animatedScale.Value;
    }

    protected override float GetScale()
    {
      // A value of 0 gives 0.8 and a value of 1 gives 1.0.
      return (4f + m_animatedScale.Value) / 5f;
    }
  }
}
