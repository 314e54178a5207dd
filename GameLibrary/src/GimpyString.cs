namespace GameLibrary
{
  public static class GimpyString
  {
    /// <summary>
    /// Reverse int.ToString with caching.
    /// </summary>
    /// <param name="value">Input value, if different than the cached one, this method will generate a new string.</param>
    /// <param name="valueCache">Cached value.</param>
    /// <param name="stringCache">Generated string.</param>
    public static string ToString(int value, ref int valueCache, ref string stringCache)
    {
      // The null check forces formatting on first use even when the value equals the cache's
      // initial value.
      if (value != valueCache || stringCache == null)
      {
        stringCache = value.ToString("D");
        valueCache = value;
      }

      return stringCache;
    }
  }
}
