using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.UI
{
    /// <summary>
    /// Text at a position, sized by its font. Color starts white because subclasses scale it by
    /// their focus brightness.
    /// </summary>
    public abstract class DisplayText : GameObjectBase, IDisplayText
    {
        private string m_text;

        /// <summary>
        /// Point of the text that Left and Top place; rotation and scale act around it.
        /// </summary>
        protected Vector2 m_localOrigin;

        protected DisplayText(SpriteFont font, string s, int x, int y)
        {
            Font = font;
            Color = Color.White;
            Left = x;
            Top = y;
            IsUpdateable = IsVisible = true;
            Text = s;
        }

        public SpriteFont Font { get; private set; }

        public Color Color { get; set; }

        public string Text
        {
            get { return m_text; }
            set
            {
                // The same string again skips the re-measuring.
                if (m_text == value) return;
                m_text = value;
                var size = Font.MeasureString(m_text);
                Width = (int)size.X;
                Height = (int)size.Y;
                UpdateOrigin();
            }
        }

        protected virtual void UpdateOrigin()
        {
        }

        public abstract bool IsSelected { get; set; }

        public abstract bool CanSelect { get; set; }
    }
}
