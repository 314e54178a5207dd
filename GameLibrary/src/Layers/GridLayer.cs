/*
 * Lays child objects out in a grid of rows and columns, where each slot holds at most one object
 * with an alignment and an optional background. Adding an object or changing the padding or the
 * flexible row or column marks the layout stale. Before drawing, MeasureAndArrange sizes the grid
 * from its contents if it has no area, then computes column widths and row heights and positions
 * each object within its cell. Nested grids are arranged first, so their sizes are known when they
 * are measured. Drawing runs in three passes: cell backgrounds, then child layers' render targets,
 * then the other visible objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameLibrary.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Layers
{
    public class GridLayer : Layer
    {
        /// <summary>
        /// Row-major slots, null where empty; every row is kept the same length, so the count of
        /// row 0 is the column count.
        /// </summary>
        private readonly List<List<Cell>> m_rows;
        /// <summary>
        /// Computed on each arrangement and set to null whenever the layout goes stale, so they are
        /// only valid after an arrangement.
        /// </summary>
        private List<int> m_columnWidths;
        private List<int> m_rowHeights;
        private bool m_isArranged;
        private Padding m_padding;
        /// <summary>
        /// -1 means no flexible column, and the free width is split evenly across all columns;
        /// otherwise that column takes whatever width the others leave.
        /// </summary>
        private int m_flexiRow;
        private int m_flexiColumn;
        private int m_idealWidth;
        private int m_idealHeight;

        public GridLayer(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice, width, height)
        {
            m_rows = new List<List<Cell>>();
            FlexiRow = -1;
            FlexiColumn = -1;
            Padding = new Padding(0);
        }

        public GridLayer(GraphicsDevice graphicsDevice)
            : this(graphicsDevice, 0, 0)
        {
        }

        #region IUpdateable Members

        public override void Update(GameTime gameTime)
        {
            // When not updateable, neither the base layer nor any cell object or background is
            // updated.
            if (!IsUpdateable)
            {
                return;
            }

            base.Update(gameTime);

            foreach (Cell cell in FilledCells)
            {
                if (cell.Background != null) cell.Background.Update(gameTime);
                cell.GameObject.Update(gameTime);
            }
        }

        #endregion

        #region IDrawable members

        protected override void RenderChildLayers(SpriteBatch spriteBatch)
        {
            // Layout runs first so every child layer has been sized and positioned before it draws
            // itself.
            MeasureAndArrange();
            
            foreach (ILayer child in FilledGameObjects.OfType<ILayer>().Where(o => o.IsVisible))
            {
                child.Draw(spriteBatch);
            }            
        }

        public void MeasureAndArrange()
        {
            // A zero width or height means the grid takes its size from its content.
            if (Width*Height == 0)
            {
                SizeToContent(0, 0);
            }

            if (!IsArranged)
            {
                Arrange();
            }
        }

        protected override void DrawImpl(SpriteBatch spriteBatch)
        {
            MeasureAndArrange();

            {
                // Draw all the backgrounds
                var cellsWithBackgrounds = FilledCells.Where(o => o.Background != null).ToList();
                // The sprite batch is opened only when this pass has something to draw.
                if (cellsWithBackgrounds.Any())
                {
                    spriteBatch.Begin();
                    foreach (Cell cell in cellsWithBackgrounds)
                    {
                        Rectangle cellRect = GetCellRect(cell);
                        cell.Background.Draw(spriteBatch, cellRect.Left, cellRect.Top, cellRect.Width, cellRect.Height);
                    }
                    spriteBatch.End();
                }
            }

            {
                // Draw all the child layers
                var childLayers = FilledGameObjects.OfType<ILayer>().Where(o => o.IsVisible).ToList();
                if (childLayers.Any())
                {
                    spriteBatch.Begin();
                    foreach (ILayer layer in childLayers)
                    {
                        // Each child layer is copied from its render target at the Left and Top
                        // set by PositionGameObjects.
                        spriteBatch.Draw(layer.ActiveTarget, new Vector2(layer.Left, layer.Top), Color.White);
                    }
                    spriteBatch.End();
                }
            }

            // Draw all the other game objects
            foreach (IGameObject gameObject in FilledGameObjects.Where(o => o.IsVisible && !(o is ILayer)))
            {
                gameObject.Draw(spriteBatch);
            }
        }

        #endregion

        private Rectangle GetCellRect(Cell cell)
        {
            // Offsets sum the sizes of the preceding columns and rows: with widths [50, 100, 40]
            // and a left padding of 10, column 2 starts at 160.
            int left = m_columnWidths.Take(cell.Column).Sum() + Padding.Left;
            int top = m_rowHeights.Take(cell.Row).Sum() + Padding.Top;
            int width = m_columnWidths[cell.Column];
            int height = m_rowHeights[cell.Row];
            return new Rectangle(left, top, width, height);
        }

        private IEnumerable<Cell> FilledCells
        {
            // Row-major order with empty slots skipped, evaluated afresh on each use.
            get { return m_rows.SelectMany(row => row).Where(o => o != null); }
        }

        public IEnumerable<IGameObject> FilledGameObjects
        {
            get { return FilledCells.Select(o => o.GameObject); }
        }

        /// <summary>
        /// Runs a layout pass only to obtain the ideal size (column widths and row heights summed
        /// with padding), then resizes to at least the given minimum.
        /// </summary>
        public void SizeToContent(int minWidth, int minHeight)
        {
            if (!IsArranged)
            {
                ArrangeInternal();
            }

            Resize(Math.Max(minWidth, m_idealWidth), Math.Max(minHeight, m_idealHeight));
            // Row 0 and column 0 then absorb any space beyond the ideal size; if either value
            // changes, the layout is marked stale so that the next Arrange recomputes it.
            FlexiRow = FlexiColumn = 0;
        }

        public void Add(int column, int row, IGameObject gameObject, Alignment alignment = Alignment.TopLeft)
        {
            IsArranged = false;
            // Rows must be ensured before columns: with no rows, ColumnCount stays 0 and
            // EnsureColumnCount would loop forever, while a new row is created at the current
            // column count and then widened along with the others.
            EnsureRowCount(row + 1);
            EnsureColumnCount(column + 1);
            var layer = gameObject as ILayer;
            if (layer != null)
            {
                layer.Parent = this; 
            }
            // Replaces whatever object already occupied this slot.
            m_rows[row][column] = new Cell(column, row, gameObject, alignment);
        }

        private void EnsureColumnCount(int requiredColumns)
        {
            while (ColumnCount < requiredColumns)
            {
                foreach (var row in m_rows)
                {
                    row.Add(null);
                }
            }
        }

        private void EnsureRowCount(int requiredRows)
        {
            while (RowCount < requiredRows)
            {
                // New rows are padded with nulls to the current width, so all rows stay equally
                // long.
                m_rows.Add(new List<Cell>(Enumerable.Repeat<Cell>(null, ColumnCount)));
            }
        }

        private int ColumnCount
        {
            get
            {
                if (!m_rows.Any())
                {
                    return 0;
                }
                return m_rows[0].Count;
            }
        }

        protected int RowCount
        {
            get { return m_rows.Count; }
        }

        public int FlexiRow
        {
            get { return m_flexiRow; }
            set
            {
                if (m_flexiRow == value)
                {
                    return;
                }
                m_flexiRow = value;
                // Any change invalidates the cached layout; the same holds for FlexiColumn and
                // Padding.
                IsArranged = false;
            }
        }

        public int FlexiColumn
        {
            get { return m_flexiColumn; }
            set
            {
                if (m_flexiColumn == value)
                {
                    return;
                }
                m_flexiColumn = value;
                IsArranged = false;
            }
        }

        public void Arrange()
        {
            // An empty area is first filled from the content's ideal size, so the flex pass has
            // real space to distribute.
            if (Width*Height == 0)
            {
                SizeToContent(0, 0);
            }
            ArrangeInternal();
            IsArranged = true;
        }

        private void ArrangeInternal()
        {
            // The order matters: nested grids must be arranged before their sizes are read, ideal
            // sizes must exist before flexing, and the final sizes must exist before positioning.
            ArrangeChildren();
            CalculateIdealCellSizes();
            ApplyFlexToCells();
            PositionGameObjects();
        }

        private void ArrangeChildren()
        {
            foreach (GridLayer layer in FilledGameObjects.OfType<GridLayer>().Where(o => !o.IsArranged))
            {
                layer.Arrange();
            }
        }

        private void CalculateIdealCellSizes()
        {
            m_columnWidths = new List<int>(ColumnCount);
            m_rowHeights = new List<int>(RowCount);

            for (int i = 0; i < ColumnCount; i++)
            {
                var column = m_rows.Select(o => o[i]);
                var childWidths = column.Where(o => o != null).Select(o => o.GameObject.Width).ToList();
                // A column or row with no objects gets size 0.
                int width = childWidths.Any() ? childWidths.Max() : 0;
                m_columnWidths.Add(width);
            }

            foreach (List<Cell> row in m_rows)
            {
                var childHeights = row.Where(o => o != null).Select(o => o.GameObject.Height).ToList();
                int height = childHeights.Any() ? childHeights.Max() : 0;
                m_rowHeights.Add(height);
            }

            // SizeToContent uses these ideal totals; ApplyFlexToCells then replaces the per-cell
            // sizes with ones that fill the actual Width and Height.
            m_idealWidth = m_columnWidths.Sum() + Padding.Left + Padding.Right;
            m_idealHeight = m_rowHeights.Sum() + Padding.Top + Padding.Bottom;
        }

        private void ApplyFlexToCells()
        {
            if (ColumnCount == 0)
            {
                // No cells arranged yet, so adjustment is meaningless.
                m_columnWidths = new List<int>();
                m_rowHeights = new List<int>();
                return;
            }

            int remainingWidth = Width - (Padding.Left + Padding.Right);
            int remainingHeight = Height - (Padding.Top + Padding.Bottom);

            if (FlexiColumn == -1)
            {
                // An even split with integer division: 280 free pixels over 3 columns gives 93
                // each, which leaves 1 pixel unused.
                m_columnWidths = Enumerable.Repeat(remainingWidth/ColumnCount, ColumnCount).ToList();
            }
            else
            {
                // Zeroing first keeps the flexible column out of the sum: a free width of 280 with
                // ideal widths [50, 100, 40] and FlexiColumn 1 gives 280 - 90 = 190.
                m_columnWidths[FlexiColumn] = 0;
                m_columnWidths[FlexiColumn] = remainingWidth - m_columnWidths.Sum();
            }

            if (FlexiRow == -1)
            {
                // Rows follow the same rules as columns: an even split when FlexiRow is -1,
                // otherwise the flexible row takes the remainder.
                m_rowHeights = Enumerable.ToList(Enumerable.Repeat(remainingHeight / RowCount, RowCount));
            }
            else
            {
                m_rowHeights[FlexiRow] = 0;
                m_rowHeights[FlexiRow] = remainingHeight - m_rowHeights.Sum();
            }
        }

        private void PositionGameObjects()
        {
            int top = Padding.Top;
            for (int row = 0; row < RowCount; row++)
            {
                int left = Padding.Left;
                int height = m_rowHeights[row];
                for (int column = 0; column < ColumnCount; column++)
                {
                    int width = m_columnWidths[column];
                    Cell cell = m_rows[row][column];
                    if (cell != null)
                    {
                        var cellRect = new Rectangle(left, top, width, height);
                        var childRect = new Rectangle(0, 0, cell.GameObject.Width, cell.GameObject.Height);
                        // Only the object's position changes; it keeps its size and is placed
                        // inside the cell according to its alignment.
                        Rectangle adjustedChildRect = childRect.AlignWithin(cellRect, cell.Alignment);
                        cell.GameObject.Left = adjustedChildRect.Left;
                        cell.GameObject.Top = adjustedChildRect.Top;
                    }
                    // Offsets also advance for empty slots, so later cells stay in their columns.
                    left += width;
                }
                top += height;
            }
        }

        private bool IsArranged
        {
            get
            {
                return m_isArranged;
            }
            set
            {
                m_isArranged = value;
                if (m_isArranged)
                {
                    return;
                }
                // With the cached sizes dropped, GetCellRect needs a fresh Arrange first; DrawImpl
                // ensures this through MeasureAndArrange.
                m_columnWidths = null;
                m_rowHeights = null;
            }
        }

        public Padding Padding
        {
            // A null padding reads as zero padding.
            get { return m_padding ?? new Padding(0); }
            set
            {
                if (Equals(m_padding, value))
                {
                    return;
                }
                m_padding = value;
                IsArranged = false;
            }
        }

        public void SetCellBackground(IGameObject gameObject, Background background)
        {
            // Matches by reference in row-major order and throws if the object is not in the grid.
            var cell = FilledCells.First(o => o.GameObject == gameObject);
            cell.Background = background;
        }

        /// <summary>
        /// Records an object's slot and alignment; only its background can change after creation.
        /// </summary>
        private class Cell
        {
            public Cell(int column, int row, IGameObject gameObject, Alignment alignment)
            {
                Row = row;
                Column = column;
                GameObject = gameObject;
                Alignment = alignment;
            }

            public int Row { get; private set; }

            public int Column { get; private set; }

            public IGameObject GameObject { get; private set; }

            public Alignment Alignment { get; private set; }

            public Background Background { get; set; }
        }
    }
}
