/*
 * Lets an easing alter rotation, x/y scale and position in place before drawing.
 */
namespace GameLibrary
{
    public interface ISpriteEasing
    {
        void Ease(ref float radians, ref float xScale, ref float yScale, ref Microsoft.Xna.Framework.Vector2 position);
    }
}
