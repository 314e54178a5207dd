/*
 * A grid with a selectable list menu in its left cell and a preview object, supplied by a
 * subclass, in its right cell; whenever a list item is selected, the preview and that item are
 * handed to the subclass's UpdatePreview. Init must be called exactly once after construction and
 * before any Update or Draw, because only it creates the preview through the abstract
 * CreatePreview.
 */
using System;
using GameLibrary.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Layers
{
    public abstract class PreviewList : GridLayer, IListLayer
    {
        private bool m_initialized;
        protected IGameObject m_preview;

        protected PreviewList(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
            // The menu sits in column 0 of row 0, and its selection events drive the preview.
            Menu = new ListLayer(m_graphicsDevice);
            Menu.ItemSelected += OnUpdatePreview;
            Add(0, 0, Menu);
        }

        public ListLayer Menu { get; private set; }

        private void OnUpdatePreview(object sender, SelectionEventArgs eventArgs)
        {
            UpdatePreview(m_preview, eventArgs.Item);
        }

        public void Init()
        {
            if (m_initialized)
            {
                throw new InvalidOperationException("Init() has already been called.");
            }

            m_preview = CreatePreview();
            // The preview goes in column 1 of row 0, to the right of the menu; adding it marks the
            // grid's layout stale.
            Add(1, 0, m_preview);
            m_initialized = true;
        }

        protected abstract IGameObject CreatePreview();

        protected abstract void UpdatePreview(IGameObject preview, IGameObject selectedItem);

        #region IListLayer members

        public void AddItem(IGameObject listItem, Alignment alignment = Alignment.Left)
        {
            Menu.AddItem(listItem, alignment);
        }

        #endregion

        #region Overridden base members

        public override void Update(GameTime gameTime)
        {
            if (!m_initialized)
            {
                throw new InvalidOperationException("Init() has not been called.");
            }
            base.Update(gameTime);
        }

        protected override void DrawImpl(SpriteBatch spriteBatch)
        {
            if (!m_initialized)
            {
                throw new InvalidOperationException("Init() has not been called.");
            }
            base.DrawImpl(spriteBatch);
        }
        #endregion

        protected void UpdatePreview()
        {
            // Lets subclasses refresh the preview for the current selection without waiting for an
            // ItemSelected event.
            UpdatePreview(m_preview, Menu.SelectedItem);
        }
    }
}
