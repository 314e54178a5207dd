/*
 * Base for a drawable layer that renders offscreen and then composites the result. Each Draw gives
 * a subclass the chance to render child layers, then draws the background, the subclass content
 * and the visible game objects into the active render target. Next, each effect runs in turn,
 * ping-ponging between two targets, and the final target is drawn at the offset, tinted by
 * Opacity. Both targets are created lazily at the layer's size and freed on resize and dispose.
 * Parent links form a tree used to map coordinates to the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.UI;

namespace GameLibrary.Layers
{
    public abstract class Layer : GameObjectBase, ILayer, IDrawArea, IDisposable
    {
        protected readonly GraphicsDevice m_graphicsDevice;
        private List<ILayerEffect> m_effects;
        private RenderTarget2D m_effectTarget1;
        private RenderTarget2D m_effectTarget2;
        /// <summary>
        /// 0 makes EffectTarget1 active and 1 makes EffectTarget2 active. The index carries over
        /// between frames, and every reader goes through ActiveTarget, so its parity does not
        /// matter.
        /// </summary>
        private int m_targetIndex;
        private List<IGameObject> m_gameObjects;
        /// <summary>
        /// Set again whenever visibility changes, so the modal focus push runs on the first Draw
        /// after the layer is shown.
        /// </summary>
        private bool m_firstDraw = true;
        private bool m_isVisible;
        private bool m_isModal;
        private static bool s_isDebugging = false;
        protected abstract void DrawImpl(SpriteBatch spriteBatch);

        public Rectangle Bounds {
            get {
                return new Rectangle(0, 0, Width, Height);
            }
        }

        public Rectangle ActualBounds {
            get {
                return MapToRoot(Bounds);
            }
        }
        
        public ILayer Parent {
            get; set;
        }

        public ILayer Root {
            get {
                ILayer node = this;
                while (node.Parent != null) {
                    node = node.Parent;
                }
                return node;
            }
        }

        /// <summary>
        /// Disposing the targets on a real change lets the lazy getters recreate them at the new
        /// size on next use.
        /// </summary>
        protected void Resize(int width, int height) {
            if (width == Width && height == Height) {
                return; 
            }
            ClearTargets();
            Width = width;
            Height = height;
        }

        public float Opacity {
            get; set;
        }

        public List<IGameObject> GameObjects {
            get { return m_gameObjects ?? (m_gameObjects = new List<IGameObject>()); }
        }

        public List<ILayerEffect> Effects {
            get { return m_effects ?? (m_effects = new List<ILayerEffect>()); }
        }
        
        public RenderTarget2D ActiveTarget {
            get { return (m_targetIndex == 0) ? EffectTarget1 : EffectTarget2; }
        }

        private RenderTarget2D AltTarget {
            get { return (m_targetIndex == 1) ? EffectTarget1 : EffectTarget2; }
        }

        private RenderTarget2D EffectTarget1 {
            get { return m_effectTarget1 ?? (m_effectTarget1 = CreateRenderTarget()); }
        }

        private RenderTarget2D EffectTarget2 {
            get { return m_effectTarget2 ?? (m_effectTarget2 = CreateRenderTarget()); }
        }

        private RenderTarget2D CreateRenderTarget() {
            // Clamped to 1 so a zero-size layer, as the one-argument constructor creates, still
            // gets a valid target.
            return new RenderTarget2D(m_graphicsDevice, Math.Max(1, Width), Math.Max(1, Height));
        }

        private void SwapTargets() {
            m_targetIndex = (m_targetIndex + 1)%2;
        }

        protected Layer(GraphicsDevice graphicsDevice) : this(graphicsDevice, 0, 0) {
        }

        protected Layer(GraphicsDevice graphicsDevice, int width, int height) {
            m_graphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            IsUpdateable = true;
            IsVisible = true;
            Opacity = 1;
        }

        public override void Draw(SpriteBatch spriteBatch, int xOffset, int yOffset) {
            if (!IsVisible) {
                return;
            }

            if (m_firstDraw) {
                m_firstDraw = false;
                if (IsModal) {
                    SetHasInputFocus(true);
                }
            }

            // Runs before RenderSelf binds this layer's target, so an override can bind its own
            // targets without the nested-binding exception from AutoRenderTarget.
            RenderChildLayers(spriteBatch);
            RenderSelf(spriteBatch);
            ApplyEffects(spriteBatch);

            if (s_isDebugging) {
                Save(ActiveTarget, "c:/users/devuser/desktop/" + (Name ?? "out") + ".png");
            }

            spriteBatch.Begin();
            // The white tint leaves colours unchanged, so only the alpha from Opacity affects the
            // composited layer.
            spriteBatch.Draw(ActiveTarget, new Vector2(xOffset, yOffset), CreateWhite(Opacity));
            spriteBatch.End();
        }

        protected virtual void RenderChildLayers(SpriteBatch spriteBatch) {
            
        }

        /// <summary>
        /// Everything is drawn into ActiveTarget, which the effects later read from. Visible game
        /// objects come after the background and subclass content, so they appear on top.
        /// </summary>
        public virtual void RenderSelf(SpriteBatch spriteBatch) {
            using (var target = new AutoRenderTarget(m_graphicsDevice, ActiveTarget)) {
                DrawBackground(spriteBatch);
                DrawImpl(spriteBatch);
                var visibleChildren = GameObjects.Where(o => o.IsVisible);
                foreach (var obj in visibleChildren) {
                    obj.Draw(spriteBatch);
                }
            }
        }

        void DrawBackground(SpriteBatch spriteBatch) {
            // Without a background the target is cleared to transparent; otherwise the background
            // is drawn over the full width and height.
            if (this.Background == null) {
                m_graphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);
                return;
            }
            spriteBatch.Begin();
            Background.Draw(spriteBatch, 0, 0, Width, Height);
            spriteBatch.End();
        }

        public override bool IsVisible {
            get {
                return m_isVisible;
            }
            set {
                if (m_isVisible == value) {
                    return;
                }
                m_isVisible = value;
                m_firstDraw = true;
            }
        }

        private void SetHasInputFocus(bool b) {
            if (b) {
                FocusManager.Instance.Push(this);
            }
            else {
                FocusManager.Instance.Pop(this);
            }
        }

        protected bool IsModal {
            get { return m_isModal; }
            set { 
                if (m_isModal == value) {
                    return;
                }
                m_isModal = value;
                // Pushes focus when the layer becomes modal while visible, and pops it in every
                // other case.
                SetHasInputFocus(IsModal && IsVisible);
            }
        }

        void ApplyEffects(SpriteBatch spriteBatch) {
            // Each effect flips the index, then reads the previous result from the now alternate
            // target and writes into the new active one. Starting at index 0 with two effects:
            // content lands in target 1, the first effect writes target 2 and the second writes
            // target 1, which Draw then composites.
            foreach (var layerEffect in Effects) {
                SwapTargets();
                DrawWithEffect(spriteBatch, AltTarget, ActiveTarget, layerEffect);
            }
        }

        void DrawWithEffect(SpriteBatch spriteBatch, Texture2D source, RenderTarget2D destination, ILayerEffect layerEffect) {
            using (var target = new AutoRenderTarget(m_graphicsDevice, destination)) {
                // Clearing the destination first keeps an earlier frame from showing through the
                // effect's output. GPU effects also receive the source texture as a parameter
                // before Apply runs.
                m_graphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);
                var gpuEffect = layerEffect as GpuLayerEffect;
                if (gpuEffect != null) {
                    gpuEffect.SetParameters(source);
                }
                layerEffect.Apply(spriteBatch, source, destination);
            }
        }

        protected static void Save(Texture2D texture, string file) {
            // Create truncates an existing file, so no bytes of a longer earlier PNG are left.
            using (var stream = new FileStream(file, FileMode.Create)) {
                texture.SaveAsPng(stream, texture.Width, texture.Height);
            }
        }

        public override void Update(GameTime gameTime) {
            if (!IsUpdateable) {
                return;
            }
            foreach (var layer in GameObjects) {
                layer.Update(gameTime);
            }
        }

        /// <summary>
        /// Adds this layer's Left and Top, cut to whole pixels, then recurses through the parents.
        /// The point (2, 3) in a layer at (10, 4) whose parent is a root Layer at (5, 5) maps to
        /// (17, 12).
        /// </summary>
        public Point MapToRoot(Point pt) {
            pt.X += (int)Left;
            pt.Y += (int)Top;
            return Parent == null ? pt : Parent.MapToRoot(pt);
        }

        public Rectangle MapToRoot(Rectangle rect)
        {
            // Only the location is offset; width and height pass through unchanged.
            rect.Location = new Point((int)(Left + rect.X), (int)(Top + rect.Y));
            return Parent == null ? rect : Parent.MapToRoot(rect);
        }

        protected static Microsoft.Xna.Framework.Color CreateWhite(float opacity) {
            return new Microsoft.Xna.Framework.Color(1, 1, 1, opacity);
        }

        public virtual void Dispose() {
            // Hiding first keeps a disposed layer from drawing, and giving up focus keeps it from
            // taking input; disposable children are released, and the render targets are freed last.
            IsVisible = false;
            SetHasInputFocus(false);
            if (m_gameObjects != null) {
                foreach (var r in m_gameObjects.OfType<IDisposable>()) {
                    r.Dispose();
                }
                m_gameObjects = null;
            }
            ClearTargets();
        }

        private void ClearTargets()
        {
            if (m_effectTarget1 != null)
            {
                m_effectTarget1.Dispose();
                m_effectTarget1 = null;
            }
            if (m_effectTarget2 != null)
            {
                m_effectTarget2.Dispose();
                m_effectTarget2 = null;
            }
        }
    }
}
