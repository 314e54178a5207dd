/*
 * Selectable game object that exposes editable display text.
 */
using Microsoft.Xna.Framework;
using GameLibrary.Layers;

namespace GameLibrary.UI
{
    public interface IDisplayText : IGameObject, ISelectable
    {
        string Text { get; set; }
    }

}
