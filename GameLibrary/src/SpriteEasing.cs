namespace GameLibrary
{
  using System;
  using System.Diagnostics;
  using Microsoft.Xna.Framework;

  /// <summary>
  /// Based on the time elapsed since creation, adjust
  /// the scale of the sprite to stretch one axis whilst compressing the other.
  /// </summary>
  public class SpriteStretchEasing : ISpriteEasing
  {
    private readonly int m_periodMs;

    private readonly float m_minStretch;
    private readonly float m_maxStretch;
    
    private readonly Stopwatch m_stopwatch;

    public SpriteStretchEasing(int periodMs, float bounceFactor)
    {
      m_periodMs = periodMs;
      m_minStretch = 1 - bounceFactor;
      m_maxStretch = 1 + bounceFactor;
      
      m_stopwatch = Stopwatch.StartNew();
    }

    public void Ease(ref float radians, ref float xScale, ref float yScale, ref Vector2 position)
    {
      // Stopwatch time wraps each period, so the phase stays bounded over long runs.
      float currentTimeMs = m_stopwatch.ElapsedMilliseconds % m_periodMs;
      
      var sineTheta = (currentTimeMs / (m_periodMs)) * ((Math.PI) * 2);

      // Half the range equals bounceFactor, so x swings 1±bounce around 1-bounce, and y mirrors it
      // around 1+bounce.
      float halfDistance = (0.5f) * (m_maxStretch - m_minStretch);

      // x and y move in opposite directions. With bounce 0.1, x spans 0.8 to 1.0 while y spans 1.2
      // to 1.0.
      xScale *= (float)(m_minStretch + Math.Sin(sineTheta) * halfDistance);
      yScale *= (float)(m_maxStretch - Math.Sin(sineTheta) * halfDistance);
    }
  }

  /// <summary>
  /// Based on the time elapsed since creation, adjust
  /// the scale of the sprite to grow and shrink both axes together.
  /// </summary>
  public class SpritePulseEasing : ISpriteEasing
  {
    private readonly int m_periodMs;

    private readonly float m_minStretch;
    private readonly float m_maxStretch;

    private readonly Stopwatch m_stopwatch;

    public SpritePulseEasing(int periodMs, float bounceFactor)
    {
      m_periodMs = periodMs;
      m_minStretch = 1 - bounceFactor;
      m_maxStretch = 1 + bounceFactor;

      m_stopwatch = Stopwatch.StartNew();
    }

    public void Ease(ref float radians, ref float xScale, ref float yScale, ref Vector2 position)
    {
      float currentTimeMs = m_stopwatch.ElapsedMilliseconds % m_periodMs;

      var sineTheta = (currentTimeMs / (m_periodMs)) * ((Math.PI) * 2);

      float halfDistance = (0.5f) * (m_maxStretch - m_minStretch);

      // Both axes share one factor, spanning 1-2·bounce to 1, so the size never exceeds the input
      // scale.
      xScale *= (float)(m_minStretch + Math.Sin(sineTheta) * halfDistance);
      yScale *= (float)(m_minStretch + Math.Sin(sineTheta) * halfDistance);
    }
  }
}
