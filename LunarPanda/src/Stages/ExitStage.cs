/*
 * Plays a closing animation on a screenshot and then exits the game. The picture collapses
 * vertically over 200 ms, then horizontally over 150 ms, and then a white overlay on the remaining
 * 4-pixel dot brightens and fades over 2 seconds before IGame.Exit is called. Each timer's
 * Complete handler only raises the next phase's flag, and Update starts that timer on its next
 * call, where a GameTime is at hand. OnEnter arms phase 1 and resets the tint, so the sequence
 * runs again on each entry.
 */
using System;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Stages
{
    public class ExitStage : IGameStage
    {
        private readonly IGame m_theGame;
        private Rectangle m_screenRect;
        private Rectangle m_effectRect;
        private CountdownTimer m_phase1Scale;
        private CountdownTimer m_phase2Scale;
        private CountdownTimer m_phase3Scale;
        private bool m_initPhase1;
        private bool m_initPhase2;
        private bool m_initPhase3;
        private Color m_overlayColor;
        private Color m_color;

        public ExitStage(IGame theGame)
        {
            m_theGame = theGame;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            // Both rects start as the full back buffer, and every Update resizes and recentres
            // m_effectRect.
            m_screenRect = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            m_effectRect = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            m_phase1Scale = new CountdownTimer(200);
            m_phase1Scale.Complete += OnPhase1Complete;
            m_phase2Scale = new CountdownTimer(150);
            m_phase2Scale.Complete += OnPhase2Complete;
            m_phase3Scale = new CountdownTimer(2000);
            m_phase3Scale.Complete += OnPhase3Complete;
        }

        private void OnPhase1Complete(object sender, EventArgs e)
        {
            m_initPhase2 = true;
        }

        private void OnPhase2Complete(object sender, EventArgs e)
        {
            m_initPhase3 = true;
        }

        private void OnPhase3Complete(object sender, EventArgs e)
        {
            m_theGame.Exit();
        }

        public void LoadContent()
        {
        }

        public void Update(GameTime gameTime)
        {
            if (m_initPhase1)
            {
                m_phase1Scale.Start(gameTime);
                m_initPhase1 = false;
            }

            if (m_initPhase2)
            {
                m_phase2Scale.Start(gameTime);
                m_initPhase2 = false;
            }

            if (m_initPhase3)
            {
                m_phase3Scale.Start(gameTime);
                m_initPhase3 = false;
            }

            // The width follows phase 2 and the height follows phase 1, and each shrinks as its
            // timer completes.
            double xCompletePercent = 1 - m_phase2Scale.Completeness(gameTime);
            double yCompletePercent = 1 - m_phase1Scale.Completeness(gameTime);

            // A 4-pixel floor keeps a dot on screen. For example, a 720-pixel-high screen at phase
            // 1 completeness 0.5 gives height 360 and Y 180, which keeps the rect centred.
            m_effectRect.Width = (int)Math.Max(m_screenRect.Width * xCompletePercent, 4);
            m_effectRect.Height = (int)Math.Max(m_screenRect.Height * yCompletePercent, 4);
            m_effectRect.X = (m_screenRect.Width - m_effectRect.Width) / 2;
            m_effectRect.Y = (m_screenRect.Height - m_effectRect.Height) / 2;

            // p3 runs from 0 to 2, so comp rises from 0 to 1 at the midpoint of phase 3 and falls
            // back to 0: completeness 0.25 gives 0.5, 0.5 gives 1, and 0.75 gives 0.5. From the
            // midpoint on, the screenshot tint is transparent and only the overlay shows.
            double p3 = m_phase3Scale.Completeness(gameTime) * 2;
            if (p3 >= 1) m_color = Color.Transparent;
            double comp = 1 - Math.Abs(p3 - 1);
            m_overlayColor = new Color(1.0f, 1.0f, 1.0f, (float)comp);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The draw order is black backdrop, then the shrunken screenshot, then the overlay on
            // the same rect.
            spriteBatch.DrawFilledRect(m_screenRect, Color.Black);
            spriteBatch.Draw(TheGame.Instance.ScreenShot, m_effectRect, m_color);
            spriteBatch.DrawFilledRect(m_effectRect, m_overlayColor);
        }

        public bool JustStarted { private get; set; }

        public void OnEnter()
        {
            m_initPhase1 = true;
            m_initPhase2 = false;
            m_initPhase3 = false;
            m_color = Color.White;
        }

        public void OnExit()
        {
        }
    }
}
