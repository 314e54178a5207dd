/*
 * Shows a looping credits slideshow in which each 7-second frame fades in a background picture and
 * a block of centred text, and a quit or select input returns to the menu. Handlers hooked up once
 * in Initialize set a shared quit flag, and Update polls both detectors before acting on that
 * flag. LoadContent must run before OnEnter, because OnEnter resets the faders and creates the
 * frame timer that Update and FadeToFrame rely on. OnExit drops the timer, so each visit needs
 * OnEnter again.
 */
using System;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Stages
{
    public class CreditsStage : IGameStage
    {
        private CountdownTimer m_frameChanger;
        private Texture2D[] m_backgrounds;
        private ScreenFader m_screenFader;
        private TextFader m_textFader;
        private int m_frameIndex;
        private bool m_isQuitInteraction;
        private string[] m_text;

        public void Initialize(GraphicsDeviceManager graphics)
        {
            // Both inputs leave the stage the same way, and the handlers only set the flag, which
            // Update checks after polling.
            QuitInputDetector.Instance().Triggered += () => { m_isQuitInteraction = true; };
            SelectInputDetector.Instance().Triggered += () => { m_isQuitInteraction = true; };
        }

        public void LoadContent()
        {
            ResourceManager content = TheGame.Instance.ResourceManager;
            m_backgrounds = new[]
                {
                    content.Load<Texture2D>("Credits/panda1"),
                    content.Load<Texture2D>("Credits/panda2"),
                    content.Load<Texture2D>("Credits/panda3"),
                    content.Load<Texture2D>("Credits/panda4"),
                    content.Load<Texture2D>("Credits/panda5"),
                    content.Load<Texture2D>("Credits/panda6")
                };
            m_text = new[]
                {
                    "Programming\n  Alex Porter\n  Sam Carver",
                    "Artwork\n  Lee Marsh\n  (artist-site.example)",
                    "Music and Sound Effects\n  Sam Carver",
                    "Special Thanks\n  Kim\n  Rosa\n  Theo\n  Nadia\n  Ben\n  Lia\n  Ola Brandt\n  Tom Reyes"
                };
            // Backgrounds fade over one second and peak at 0.6 brightness.
            m_screenFader = new ScreenFader(fadeDurationMs: 1000, maxBrightness: 0.6f);
            m_textFader = new TextFader(fadeDurationMs: 1000, font: content.Load<SpriteFont>("Fonts/Retro41"));
        }

        public void Update(GameTime gameTime)
        {
            QuitInputDetector.Instance().Update();
            SelectInputDetector.Instance().Update();

            // Once the stage is switched to the menu, returning skips the frame logic and the
            // fader updates for this call.
            if (m_isQuitInteraction && !JustStarted)
            {
                TheGame.Instance.GameStage = GameStage.MenuScreen;
                return;
            }

            // The first frame is faded in here because the timer only exists after OnEnter and
            // must be started with a GameTime; the flag that the first update's input set is
            // cleared with it.
            if (JustStarted)
            {
                m_isQuitInteraction = false;
                FadeToFrame(gameTime);
            }
            JustStarted = false;

            // The 0.999 threshold counts a nearly finished 7-second timer as done, and FadeToFrame
            // restarts it, so frames change about every 7 seconds.
            if (m_frameChanger.Completeness(gameTime) >= 0.999f)
            {
                m_frameIndex++;
                FadeToFrame(gameTime);
            }

            m_screenFader.Update(gameTime);
            m_textFader.Update(gameTime);
        }

        private void FadeToFrame(GameTime gameTime)
        {
            // The 6 backgrounds and 4 texts cycle separately through the modulo, so frame 4 shows
            // background 4 with text 0, and frame 6 shows background 0 with text 2.
            m_screenFader.FadeTo(m_backgrounds[m_frameIndex % m_backgrounds.Length]);
            m_textFader.FadeTo(m_text[m_frameIndex % m_text.Length]);
            m_frameChanger.Start(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            m_screenFader.Draw(spriteBatch);
            m_textFader.Draw(spriteBatch, Alignment.Center, screenMargin: 20);
        }

        public bool JustStarted { private get; set; }
        
        public void OnEnter()
        {
            // OnEnter resets all per-visit state, and the timer is created fresh here because
            // OnExit discards it.
            GC.Collect();
            m_frameIndex = 0;
            m_frameChanger = new CountdownTimer(milliseconds: 7000);
            m_screenFader.Reset();
            m_textFader.Reset();
            m_isQuitInteraction = false;
        }

        public void OnExit()
        {
            m_frameChanger = null;
        }
    }
}
