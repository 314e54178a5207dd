/*
 * Runs the level-cleared screen over a dimmed screenshot of the last frame. It counts the
 * remaining fuel down in chunks every 0.08 seconds and adds points for each chunk, scaled by the
 * landing multiplier, while a beep keeps sounding. OnEnter copies the fuel from the shared
 * GameStats, and the first Update after entering starts the clock. Once the count reaches zero it
 * waits three seconds, then switches to LevelIntro.
 */
using System;
using System.Linq;
using GameLibrary;
using LunarPanda.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Stages
{
    public class SafeLandingStage : IGameStage
    {
        readonly TheGame m_theGame;
        SpriteFont m_font;
        float m_displayFuel;
        /// <summary>
        /// Fuel drained per tick; set in OnEnter and capped at 51, so a large tank takes several
        /// ticks.
        /// </summary>
        float m_fuelStep;
        /// <summary>
        /// Total game seconds at the last reset; ElapsedTime measures from this point.
        /// </summary>
        double m_timeSeconds;
        readonly GameStats m_gameStats;
        SoundEffect m_beep;
        SoundEffectInstance m_beepInstance;

        public SafeLandingStage(TheGame theGame, GameStats gameStats)
        {
            m_theGame = theGame;
            m_gameStats = gameStats;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
        }

        public void LoadContent()
        {
            var resourceManager = TheGame.Instance.ResourceManager;
            m_font = resourceManager.Load<SpriteFont>(@"Fonts/Retro41");
            m_beep = resourceManager.Load<SoundEffect>("beep");
            m_beepInstance = m_beep.CreateInstance();
        }

        public void Update(GameTime gameTime)
        {
            // First frame after entering: restart the clock so the 0.08 s and 3 s waits count from
            // now, not from the previous visit.
            if (JustStarted)
            {
                JustStarted = false;
                ResetTime(gameTime);
            }

            if (m_displayFuel > 0f)
            {
                // Called every frame while fuel remains, so the beep keeps being started until the
                // count ends below.
                m_beepInstance.Play();
                if (ElapsedTime(gameTime) < 0.08)
                    return;
                ResetTime(gameTime);
                // Example: fuel 120 gives a step of 51, so the ticks drain 51, 51 and then 18.
                // With a multiplier of 2, each tick adds the chunk times 2 times 0.5, truncated,
                // for a total of 120 points.
                var changeInFuel = Math.Min(m_fuelStep, m_displayFuel);
                m_displayFuel -= changeInFuel;
                m_gameStats.Score += (int) (changeInFuel*m_gameStats.LandingMultiplier*0.5);
                if (m_displayFuel <= 0f)
                    m_beepInstance.Stop();
            }
            else
            {
                // Also reached at once when fuel was zero on entry. The clock was last reset at
                // the final tick (or on entry), so the wait is three seconds from that point.
                if (ElapsedTime(gameTime) >= 3)
                    m_theGame.GameStage = GameStage.LevelIntro;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The Gray tint darkens the screenshot taken by TheGame.TakeScreenShot so the text
            // stands out.
            spriteBatch.Draw(m_theGame.ScreenShot, Vector2.Zero, Color.Gray);
            spriteBatch.DrawStringCentered(m_font, "Level Cleared", 225, Color.Yellow);

            spriteBatch.DrawString(m_font, "Remaining Fuel: " + (int)m_displayFuel, new Vector2(476, 280), Color.Yellow);
            spriteBatch.DrawString(m_font, "Score: " + m_gameStats.Score, new Vector2(530, 335), Color.Yellow);
        }

        #region Timing

        void ResetTime(GameTime gameTime)
        {
            m_timeSeconds = gameTime.TotalGameTime.TotalSeconds;
        }

        double ElapsedTime(GameTime gameTime)
        {
            return gameTime.TotalGameTime.TotalSeconds - m_timeSeconds;
        }

        #endregion

        public bool JustStarted { private get; set; }

        public void OnEnter()
        {
            m_displayFuel = m_gameStats.Fuel;
            // Step is the smaller of 51 and the fuel: with fuel 30 one tick drains it all, and
            // with fuel 0 Update goes straight to the three-second wait.
            m_fuelStep = Math.Min(51f, m_gameStats.Fuel);
        }

        public void OnExit()
        {
        }
    }
}
