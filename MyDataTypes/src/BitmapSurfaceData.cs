/*
 * Holds one surface asset name, filled in from serialized content data.
 */
namespace MyDataTypes
{
    public class BitmapSurfaceData
    {
        public string SurfaceAsset { get; set; }
    }
}
