/*
 * Gives access to the Sprite of a landing-target object.
 */
using GameLibrary;

namespace LunarPanda.Objects
{
    public interface ILandingTarget
    {
        Sprite GetSprite();
    }
}
