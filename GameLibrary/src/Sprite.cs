using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary
{
    /// <summary>
    /// Transformed sprite. Collision uses the opacity mask and sampled edge points of the current
    /// animation frame.
    /// </summary>
    public class Sprite
    {
        #region Instance data

        // variables
        private Matrix? m_renderTransform;
        private float m_radians;
        private float m_scale;
        private Vector2 m_origin, m_position;
        private readonly List<FrameCollisionData> m_spriteFrames;
        private Animator m_animator;
        private int? m_actualWidth, m_actualHeight;

        #endregion Instance data
        
        #region Constructors

        /// <summary>
        /// collisionPixelInc is the edge sampling step. Zero or less yields no collision points, so
        /// pixel tests then depend on the other sprite's points.
        /// </summary>
        public Sprite(Texture2D texture, int collisionPixelInc = 0)
            : this(new SpriteSheet(texture), collisionPixelInc)
        {

        }

        public Sprite(SpriteSheet spriteSheet, int collisionPixelInc = 0)
        {
            SpriteSheet = spriteSheet;

            // One entry per frame, and each builds its mask now by reading the whole sheet
            // texture.
            m_spriteFrames = new List<FrameCollisionData>(spriteSheet.Count);
            for (int i = 0; i < spriteSheet.Count; i++)
            {
                m_spriteFrames.Add(new FrameCollisionData(spriteSheet, i, collisionPixelInc));
            }

            // m_scale starts at 0, so this passes the change threshold and really sets 1.
            Scale = 1;
            Origin = new Vector2(0, 0);
            Position = new Vector2(0, 0);
        }

        #endregion Constructors

        public override string ToString()
        {
            return string.Format("[{0}, ScreenBounds: {1}]",
                SpriteSheet, ScreenBounds);
        }

        public SpriteSheet SpriteSheet { get; private set; }

        public Animator Animator
        {
            get 
            {
                // Created on first use, with one frame per sheet region.
                return m_animator ?? (m_animator = new Animator(SpriteSheet.Count)); 
            }
        }

        /// <summary>
        /// Gets collision data for current frame,
        /// used for collision detection/testing
        /// </summary>
        internal FrameCollisionData CurrentFrameCollisionData
        {
            get
            {
                return m_spriteFrames[Animator.Frame];
            }
        }

        /// <summary>
        /// Gets the non-scaled width of the sprite. This will differ
        /// from actual width if Scale != 1
        /// </summary>
        public int Width
        {
            get { return CurrentFrameCollisionData.Width; }
        }

        /// <summary>
        /// Gets the non-scaled height of the sprite. This will differ
        /// from actual height if Scale != 1
        /// </summary>
        public int Height
        {
            get { return CurrentFrameCollisionData.Height; }
        }

        /// <summary>
        /// Gets the scaled width of the sprite
        /// </summary>
        public int ActualWidth
        {
            get 
            {
                // Cached from ScreenBounds until Origin, Position, Scale or Radians change. With
                // Easing set, every RenderTransform read clears it.
                if (m_actualWidth == null)
                {
                    m_actualWidth = ScreenBounds.Width;
                }
                return (int)m_actualWidth; 
            }
        }

        /// <summary>
        /// Gets the scaled height of the sprite
        /// </summary>
        public int ActualHeight
        {
            get
            {
                if (m_actualHeight == null)
                {
                    m_actualHeight = ScreenBounds.Height;
                }
                return (int)m_actualHeight;
            }
        }

        public float Radians
        {
            get { return m_radians; }
            set
            {
                // Changes under 0.0001 rad are ignored and keep the cached transform.
                if (Math.Abs(m_radians - value) < 0.0001) return;
                m_radians = value;
                InvalidateTransform();
            }
        }

        private void InvalidateTransform()
        {
            m_renderTransform = null;
            m_actualHeight = null;
            m_actualWidth = null;
        }

        /// <summary>
        /// Matrix used when rendering the sprite (applies scale, rotation, and translation)
        /// </summary>
        public Matrix RenderTransform
        {
            get
            {
                // Eased transforms are rebuilt on every read from local copies, so Easing never
                // alters the stored values. X and Y scale may differ here.
                if (Easing != null)
                {
                    float radians = Radians, scaleX = Scale, scaleY = Scale;
                    Vector2 position = Position;

                    // Eased bounds can differ on every read, so the cached sizes must be
                    // recomputed.
                    m_actualWidth = null;
                    m_actualHeight = null;

                    Easing.Ease(ref radians, ref scaleX, ref scaleY, ref position);
                    // Applied left to right: move Origin to 0,0, rotate, scale, then place at
                    // Position.
                    return Matrix.CreateTranslation(-Origin.X, -Origin.Y, 0) *
                        Matrix.CreateRotationZ(radians) *
                        Matrix.CreateScale(scaleX, scaleY, 1) *
                        Matrix.CreateTranslation(position.X, position.Y, 0);
                }
                if (m_renderTransform == null)
                {
                    m_renderTransform = Matrix.CreateTranslation(-Origin.X, -Origin.Y, 0) *
                        Matrix.CreateRotationZ(Radians) *
                        Matrix.CreateScale(Scale) *
                        Matrix.CreateTranslation(Position.X, Position.Y, 0);
                }
                return m_renderTransform.Value;
            }
        }

        /// <summary>
        /// Point in the sprite that corresponds to Position's coordinate,
        /// all rotation and (most) scaling will occur about this point
        /// </summary>
        public Vector2 Origin
        {
            get { return m_origin; }
            set
            {
                if (m_origin.Equals(value)) return;
                m_origin = value;
                InvalidateTransform();
            }
        }

        public Vector2 Position
        {
            get { return m_position; }
            set
            {
                if (m_position.Equals(value)) return;
                m_position = value;
                InvalidateTransform();
            }
        }

        public float Scale
        {
            get { return m_scale; }
            set
            {
                // Changes under 0.01 are ignored, so setting 1.005 after 1 leaves the scale at 1.
                if (Math.Abs(m_scale - value) < 0.01) return;
                m_scale = value;
                InvalidateTransform();
            }
        }
        
        public Rectangle ScreenBounds
        {
            get
            {
                // Axis-aligned box around the four transformed corners. A 10x20 frame rotated by
                // pi/2 with Origin 0 at Position (100,100) gives (80,100,20,10). Coordinates
                // truncate to int.
                var tlBound = PointToScreen(Vector2.Zero);
                var trBound = PointToScreen(new Vector2(Width, 0));
                var brBound = PointToScreen(new Vector2(Width, Height));
                var blBound = PointToScreen(new Vector2(0, Height));

                float xmin = GimpyMath.Min(tlBound.X, trBound.X, brBound.X, blBound.X);
                float ymin = GimpyMath.Min(tlBound.Y, trBound.Y, brBound.Y, blBound.Y);
                float xmax = GimpyMath.Max(tlBound.X, trBound.X, brBound.X, blBound.X);
                float ymax = GimpyMath.Max(tlBound.Y, trBound.Y, brBound.Y, blBound.Y);
                return new Rectangle((int)xmin, (int)ymin, (int)(xmax - xmin), (int)(ymax - ymin));
            }
        }

        /// <summary>
        /// Easing applied during call to RenderTransform
        /// </summary>
        public ISpriteEasing Easing
        {
            protected internal get;
            set;
        }

        // get reference to protected property from sprite sheet
        public Texture2D SheetTexture
        {
            get { return SpriteSheet.Sheet; }
        }

        // collision test: do any of the collision points from the current frame
        // intersect with any mask bits from the target's current frame
        public bool CollidesWith(Sprite target)
        {
            // Bounding boxes reject first because the pixel test runs per point.
            if (!QuickCollisionCheck(target)) return false;

            var srcPoints = CurrentFrameCollisionData.CollisionPoints;
            var tgtPoints = target.CurrentFrameCollisionData.CollisionPoints;

            // With no points on either side there is nothing to test, so the result is false even
            // if the masks overlap.
            if (srcPoints.Count == 0 && tgtPoints.Count == 0)
                return false;
            // Iterates the smaller point set against the other sprite's mask, so fewer points are
            // tested.
            if (srcPoints.Count > 0 && tgtPoints.Count > 0)
                return srcPoints.Count <= tgtPoints.Count ? CollisionCheck(target) : target.CollisionCheck(this);
            // Only the target has points, so they are tested against this sprite's mask.
            if (srcPoints.Count <= 0)
                return target.CollisionCheck(this);
            return CollisionCheck(target);
        }

        private bool QuickCollisionCheck(Sprite target)
        {
            return ScreenBounds.Intersects(target.ScreenBounds);
        }

        // loop through all pos1 in this instance's collision positions
        // and test them on the supplied target instance
        private bool CollisionCheck(Sprite target)
        {
            return CurrentFrameCollisionData.CollisionPoints.Any(pos1 => CheckPointCollision(pos1, target));
        }

        // test a single point against the target
        public bool CheckPointCollision(Vector2 point, Sprite target)
        {
            // Maps the point from this sprite's local space into the target's: this transform,
            // then the inverse of the target's.
            var pos = PointToSpritePoint(point, target);
            int posX = (int)pos.X;
            int posY = (int)pos.Y;
            // IsMaskBitSet does not range-check, so points outside the frame must stop here.
            if (posX < 0 || posX >= target.Width ||
                posY < 0 || posY >= target.Height)
                return false;
            
            return target.CurrentFrameCollisionData.IsMaskBitSet(posX, posY);
        }

        /// <summary>
        /// Point from coordinate system of sprite (Origin is relevant for this calculation)
        /// to screen coordinates
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Vector2 PointToScreen(Vector2 point)
        {
            return Vector2.Transform(point, RenderTransform);
        }

        // compensate for origin/rotation offset of poi when testing this sprite
        // against another sprite instance
        private Vector2 PointToSpritePoint(Vector2 point, Sprite target)
        {
            var m = RenderTransform * Matrix.Invert(target.RenderTransform);
            return Vector2.Transform(point, m);
        }

        public void CenterOrigin()
        {
            Origin = new Vector2(Width / 2.0f, Height / 2.0f);
        }

        public bool CollidesWith(IEnumerable<Sprite> targets)
        {
            // Compares bounding boxes only, with no pixel test. An empty sequence gives false.
            return targets.Any(QuickCollisionCheck);
        }

        /// <summary>
        /// Builds edge points for every frame now instead of on first collision. Calling it again
        /// rebuilds them.
        /// </summary>
        public void PreGenerateCollisionData()
        {
            foreach (var frameCollData in m_spriteFrames)
            {
                frameCollData.GenerateCollisionData();
            }
        }
    }

    /// <summary>
    /// Opacity mask and sampled edge points for one sheet region. The mask is built in the
    /// constructor, the points lazily.
    /// </summary>
    internal class FrameCollisionData
    {
        private readonly SpriteSheet m_spriteSheet;
        private readonly int m_index;
        private List<Vector2> m_collisionPoints;
        private readonly int m_collisionPixelInc;

        public FrameCollisionData(SpriteSheet spriteSheet, int index, int collisionPixelInc)
        {
            m_spriteSheet = spriteSheet;
            m_index = index;
            m_collisionPixelInc = collisionPixelInc;
            CreateMask();
        }

        private Rectangle SheetRect { get { return m_spriteSheet[m_index]; } }
        public int Width { get { return SheetRect.Width; } }
        public int Height { get { return SheetRect.Height; } }

        public List<Vector2> CollisionPoints
        {
            get
            {
                if (m_collisionPoints == null)
                {
                    GenerateCollisionData();
                }
                return m_collisionPoints;
            }
        }

        /// <summary>
        /// A step of 2 samples x,y = 0,2,4,... but neighbours are still checked one pixel away.
        /// Opaque pixels on the frame border always count as edges.
        /// </summary>
        public void GenerateCollisionData()
        {
            // walk pixel array, keeping opaque pixels that have a transparent
            // neighbour in one of the four cardinal directions

            int initialCapacity = m_collisionPixelInc <= 0 ? 0 : Height;
            m_collisionPoints = new List<Vector2>(initialCapacity);

            if (m_collisionPixelInc <= 0) return;

            for (int y = 0; y < Height; y += m_collisionPixelInc)
            {
                for (int x = 0; x < Width; x += m_collisionPixelInc)
                {
                    if (IsTransparent(x, y)) continue;
                    if (IsTransparent(x - 1, y) || IsTransparent(x + 1, y) 
                        || IsTransparent(x, y - 1) || IsTransparent(x, y + 1))
                        m_collisionPoints.Add(new Vector2(x, y));
                }
            }
        }

        private bool IsTransparent(int x, int y)
        {
            // Outside the frame counts as transparent.
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                return true;
            // The mask is row-major within the frame rectangle.
            return !Mask[y * SheetRect.Width + x];
        }

        #region Mask Generator

        // pixel mask data
        private System.Collections.BitArray Mask { get; set; }

        private void CreateMask()
        {
            // we don't get direct access to our texture, so we're going to
            // copy the texture data across two arrays to access the alpha map
            var tex = m_spriteSheet.Sheet;
            var rect = SheetRect;
            // GetData needs an array sized to the whole sheet, not just this frame.
            var texData = new Color[tex.Width * tex.Height];
            m_spriteSheet.Sheet.GetData(texData);

            // now that we got the texture data, we can walk our texture rect
            // and find out which pixels are transparent

            Mask = new System.Collections.BitArray(Width * Height, false);

            for (int y = 0; y < rect.Height; y++)
            {
                var readY = rect.Top + y;
                for (int x = 0; x < rect.Width; x++)
                {
                    var readX = rect.Left + x;
                    // Only alpha above 250 counts as solid, so a pixel with alpha 200 never
                    // collides.
                    Mask[y * rect.Width + x] = (texData[(readX + (readY * tex.Width))].A > 250);
                }
            }
        }

        /// <summary>
        /// Get mask value at x/y
        /// </summary>
        /// <param name="x">A value between [0, Width)</param>
        /// <param name="y">A value between [0, Height)</param>
        /// <returns></returns>
        public bool IsMaskBitSet(int x, int y)
        {
            // The caller keeps x and y in range. The BitArray only checks the flat index, so an x
            // past Width reads into the next row.
            return Mask[y * SheetRect.Width + x];
        }

        #endregion Mask Generator
    }
}
