/*
 * Small numeric helpers: a four-way minimum and maximum that compare in pairs, and straight-line
 * interpolation between two points.
 */
namespace GameLibrary
{
  using System;

  public static class GimpyMath
  {
    public static float Min(float p0, float p1, float p2, float p3)
    {
      float a = p0 < p1 ? p0 : p1;
      float b = p2 < p3 ? p2 : p3;

      return a < b ? a : b;
    }

    public static float Max(float p0, float p1, float p2, float p3)
    {
      float a = p0 > p1 ? p0 : p1;
      float b = p2 > p3 ? p2 : p3;

      return a > b ? a : b;
    }
    
    // http://en.wikipedia.org/wiki/Linear_interpolation - Retrieved 1/30/2013
    public static double Interpolate(double x, double x1, double y1, double x2, double y2)
    {
      if (Math.Abs(x2 - x1) < 1e-4)
      {
        // Edge case, very little different or the same, just use the mean.
        return (y1 + y2) / 2;
      }

      // Example: x = 5 between (0, 10) and (10, 20) gives 10 + 5 * 10 / 10 = 15; an x outside the
      // range extrapolates along the same line.
      return y1 + ((x - x1) * (y2 - y1)) / (x2 - x1);
    }
  }
}
