namespace GameLibrary
{
  public static class GimpyZeroedString
  {
    /// <summary>
    /// Reverse int.ToString with caching, will output a 6 digit long string, 
    /// e.g value = 132 will create 000132.
    /// </summary>
    /// <param name="value">Input value, if different than the cached one, this method will generate a new string.</param>
    /// <param name="valueCache">Cached value.</param>
    /// <param name="stringCache">Generated string.</param>
    public static string ToString(int value, ref int valueCache, ref string stringCache)
    {
      if (value != valueCache || stringCache == null)
      {
        // Pads to at least six digits; longer values are not cut, and a negative value gets a
        // leading minus sign.
        stringCache = value.ToString("D6");
        valueCache = value;
      }

      return stringCache;
    }
  }
}
