using System;
using GameLibrary.UI;

namespace GameLibrary.Layers
{
    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(IGameObject item)
        {
            Item = item;
        }

        /// <summary>
        /// The item the user has chosen.
        /// </summary>
        public IGameObject Item { get; private set; }
    }
}
