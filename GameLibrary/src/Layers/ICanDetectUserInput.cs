using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.UI;

namespace GameLibrary.Layers
{
    public interface ILayerEffect
    {
        void Apply(SpriteBatch spriteBatch, Texture2D source, Texture2D destination);
    }

    /// <summary>
    /// InstantSelectAndClick is a separate mode from SingleSelect.
    /// </summary>
    public enum SelectionMode { NoSelection, SingleSelect, InstantSelectAndClick }

    // A closeable Layer can trigger a Closed event when it is closed, typically
    // with some associated SelectionEventArgs indicating what the user has chosen.
    public interface ICloseableLayer : ILayer
    {
        event EventHandler<SelectionEventArgs> Closed; 
    }

    public interface IListLayer
    {
        /// <summary>
        /// Items are left-aligned in the list unless another alignment is given.
        /// </summary>
        void AddItem(IGameObject listItem, Alignment alignment = Alignment.Left);
    }

}
