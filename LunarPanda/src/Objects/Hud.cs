/*
 * Draws the heads-up display from live game-stage values: the panel image, score and high score,
 * speed and angle readouts, a fuel bar, animated wind arrows and two blinking lights. LoadContent
 * must run before Update or Draw, because it loads every font and texture and creates both timers.
 * Update starts each timer on its first call and records the wind timer's completeness. Draw uses
 * that completeness to slide and fade the arrows. The blink timer's Complete handler swaps the two
 * light colours that Draw reads. Each readout keeps a cached number and string, which are passed
 * by reference to the string helpers.
 */
using GameLibrary;
using LunarPanda.Stages;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Objects
{
    public class Hud
    {
        readonly MainGameStage m_mainGameStage;
        SpriteFont m_labelFont;
        SpriteFont m_scoreFont;
        Texture2D m_hud;
        Texture2D m_fuelBorder;
        Texture2D m_windLabel;
        Texture2D m_windArrowRight;
        Texture2D m_windArrowLeft;

        string m_scoreString;
        string m_highScoreString;
        string m_displaySpeedString;
        string m_displayAngleString;

        int m_cachedScore;
        int m_cachedHighScore;
        int m_cachedDisplaySpeed;
        int m_cachedDisplayAngle;

        /// <summary>
        /// A 3000 ms timer whose sampled completeness drives the position and fade of the wind
        /// arrows.
        /// </summary>
        CountdownTimer m_windTimer;
        float m_windTimerCompleteness;

        CountdownTimer m_blinkyTimer;

        Color m_blinkColor;
        Color m_altBlinkColor;

        public Hud(MainGameStage mainGameStage)
        {
            m_mainGameStage = mainGameStage;
        }

        public void LoadContent(ResourceManager resourceManager)
        {
            m_labelFont = resourceManager.Load<SpriteFont>("Fonts/Moire16");
            m_scoreFont = resourceManager.Load<SpriteFont>("Fonts/Speccy");
            m_hud = resourceManager.Load<Texture2D>("HUD/hud");
            m_fuelBorder = resourceManager.Load<Texture2D>("HUD/fuelborder");
            m_windLabel = resourceManager.Load<Texture2D>("HUD/WindLabel");
            m_windArrowRight = resourceManager.Load<Texture2D>("HUD/WindArrowRight");
            m_windArrowLeft = resourceManager.Load<Texture2D>("HUD/WindArrowLeft");

            m_windTimer = new CountdownTimer(3000);

            m_blinkColor = Color.Red;
            m_altBlinkColor = Color.Lime;

            m_blinkyTimer = new CountdownTimer(1000);
            // Swapping the pair keeps the two lights on opposite colours, one red and one lime, at
            // every moment.
            m_blinkyTimer.Complete += delegate
            {
                var temp = m_blinkColor;
                m_blinkColor = m_altBlinkColor;
                m_altBlinkColor = temp;
            };
        }

        public void Update(GameTime gameTime)
        {
            if (!m_windTimer.Started)
                m_windTimer.Start(gameTime);

            m_windTimerCompleteness = (float)m_windTimer.Completeness(gameTime);

            if (!m_blinkyTimer.Started)
                m_blinkyTimer.Start(gameTime);

            // The returned value is not used; Draw reads only the colours that the Complete
            // handler changes.
            m_blinkyTimer.Completeness(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(m_hud, Vector2.Zero, Color.White);

            var position = new Vector2(290,20);
            spriteBatch.DrawString(m_scoreFont, GimpyZeroedString.ToString(m_mainGameStage.GameStats.Score, ref m_cachedScore, ref m_scoreString), position, Color.Yellow);

            position.Y = 40;
            spriteBatch.DrawString(m_scoreFont, GimpyZeroedString.ToString(m_mainGameStage.GameStats.HighScore, ref m_cachedHighScore, ref m_highScoreString), position, Color.Yellow);

            position.Y = 20;
            position.X = 936;
            // The speed text stays yellow up to a display speed of 6, then loses green as (speed -
            // 6) / 40 grows, capped at 1: speed 26 gives 0.5 (orange), and 46 or more gives pure
            // red.
            double speedDisplayProp = 0;
            if (m_mainGameStage.MrPanda.DisplaySpeed > 6)
            {
                speedDisplayProp = System.Math.Min(1.0, (m_mainGameStage.MrPanda.DisplaySpeed - 6.0) / 40.0);
            }
            var speedDisplayColor = new Color(1.0f, 1.0f - (float)speedDisplayProp, 0.0f);
            spriteBatch.DrawString(m_labelFont, "Speed:", position, Color.Yellow);
            spriteBatch.DrawString(m_scoreFont, GimpyString.ToString(m_mainGameStage.MrPanda.DisplaySpeed, ref m_cachedDisplaySpeed, ref m_displaySpeedString), position + new Vector2(70, 0), speedDisplayColor);
            //Draw Angle
            position.Y = 40;
            // The label moves 6 pixels right, but the value goes back to X 936 + 70, the same
            // column as the speed value.
            position.X = 942;
            spriteBatch.DrawString(m_labelFont, "Angle:", position, Color.Yellow);
            position.X = 936;
            spriteBatch.DrawString(m_scoreFont, GimpyString.ToString(m_mainGameStage.MrPanda.DisplayAngle, ref m_cachedDisplayAngle, ref m_displayAngleString), position +new Vector2(70, 0), Color.Yellow);

            DrawFuelBar(spriteBatch);

            // Arrows are drawn for any non-zero wind, in either direction.
            if (System.Math.Abs(Wind) > 0)
                DrawWindArrows(spriteBatch);

            DrawLight(spriteBatch, 94, 85, m_blinkColor);
            DrawLight(spriteBatch, 790, 87, m_altBlinkColor);
        }

        /// <summary>
        /// Two overlapping rectangles, 2x4 and 4x2, form a 4x4 light with its corners cut off.
        /// </summary>
        static void DrawLight(SpriteBatch spriteBatch, int x, int y, Color color)
        {
            spriteBatch.DrawFilledRect(new Rectangle(x + 1, y + 0, 2, 4), color);
            spriteBatch.DrawFilledRect(new Rectangle(x + 0, y + 1, 4, 2), color);
        }

        float Wind
        {
            get { return m_mainGameStage.LevelData.Wind; }
        }

        void DrawWindArrows(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(m_windLabel, new Vector2(1100, 691), Color.White);

            // The arrow count is |wind| / 0.2, clamped to the range 1 to 3 and truncated: wind 0.1
            // gives 1, 0.5 gives 2.5 and so 2, and 1.0 gives 3.
            var steps = (int) System.Math.Min(System.Math.Max(1.0, System.Math.Abs(Wind)/.2), 3);

            // For negative wind the progress runs backwards, so the left-pointing arrows travel
            // right to left.
            var progress = Wind > 0 ? m_windTimerCompleteness : 1.0f - m_windTimerCompleteness;

            // The arrows fade in over the first tenth of the progress and fade out toward the end:
            // progress 0.05 gives alpha 0.5, and 0.95 gives 0.5 as it falls to 0 at 1.0.
            float alpha = 1.0f;
            if (progress < 0.1f)
                alpha = progress/0.1f;
            else if (progress > 0.8f)
                alpha = 1-(progress-0.9f)/0.1f;

            var color = new Color(1,1,1,alpha);

            // The travel distance shrinks by 15 pixels per arrow so that the row stays within 100
            // pixels: with 2 arrows the offset runs from 0 to 70, and the second arrow sits 15
            // pixels further on.
            var progressOffset = progress*(100f - 15f*steps);

            for (int i = 0; i < steps; i++)
            {
                var position = new Vector2(1165, 692) + new Vector2(progressOffset + i*15f, 0);

                spriteBatch.Draw(Wind>0 ? m_windArrowRight : m_windArrowLeft, position, color);
            }
        }

        void DrawFuelBar(SpriteBatch spriteBatch)
        {
            var position = new Vector2(510, 20);

            // Clamping to the initial fuel keeps the bar within 230 pixels: 30 fuel of 100 gives
            // 0.3, a width of 69 pixels and the yellow colour.
            var fuel = MathHelper.Min(m_mainGameStage.GameStats.Fuel, m_mainGameStage.LevelData.InitialFuel);
            var fuelPercentage = fuel/m_mainGameStage.LevelData.InitialFuel;
            var fuelButtonWidth = fuelPercentage*230;

            Color barColor;

            if (fuelPercentage >= .5)
                barColor = Color.Lime;
            else if (fuelPercentage >= .2)
                barColor = Color.Yellow;
            else
                barColor = Color.Tomato;

            // The black background goes first, then the fill on top of it, then the border over
            // both.
            spriteBatch.DrawFilledRect(new Rectangle(522, 28, 230, 33), Color.Black);
            spriteBatch.DrawFilledRect(new Rectangle(522, 28, (int)fuelButtonWidth, 33), barColor);
            spriteBatch.Draw(m_fuelBorder, position, Color.White);
        }
    }
}
