/*
 * Runs the level intro, in which animated sprites and a scrolling news ticker accompany the
 * level's chat text as it appears one character at a time over the 19-second music track. OnEnter
 * builds the per-visit state from the level data: wrapped lines, positioned single characters in
 * m_chars, the reveal rate and the ticker text with its width cache. Update advances the reveal,
 * starts eye and mouth animations from the next character and rotates the ticker. The stage
 * switches to the main game after 22 seconds, on a fresh skip press, or at once when the chat is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GameLibrary;
using LunarPanda.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyDataTypes;

namespace LunarPanda.Stages
{
    public class LevelIntroStage : IGameStage
    {
        private const int MusicLengthSecs = 19;
        private const int PaddingAtEndOfLevelSecs = 3;
        private const int LineSpacing = 10;
        private const double TickerPixelsPerSecond = 50;

        /// <summary>
        /// Holds one entry per character with its precomputed screen position, and Draw shows the
        /// first m_visibleCharacterCount of them.
        /// </summary>
        private readonly List<Pair<string, Vector2>> m_chars = new List<Pair<string, Vector2>>();
        private readonly TheGame m_theGame;
        private readonly GameStats m_gameStats;
        private readonly string[] m_vowels = { "a", "e", "i", "o", "u" };
        /// <summary>
        /// Caches ticker character widths. OnEnter fills it for every distinct ticker character and
        /// it only grows, so each lookup in UpdateTicker finds its key.
        /// </summary>
        private readonly Dictionary<char, float> m_tickerCharWidth = new Dictionary<char, float>();

        private GraphicsDeviceManager m_graphics;
        private Sprite m_bodySprite;
        private Sprite m_eyeSprite;
        private Sprite m_flameSprite;
        private Sprite m_watchSprite;
        private Sprite m_mouthSprite;
        private SpriteFont m_font;
        private int m_visibleCharacterCount;
        private double m_totalStageSecs;
        private Texture2D m_background;
        /// <summary>
        /// This becomes true once an Update sees no skip input. Only a press after that skips, so a
        /// button still held when the stage starts does not.
        /// </summary>
        private bool m_hadNoInputEvents;
        private ISound m_chatMusic;
        private double m_charactersPerSecond;
        private Texture2D m_planetIcon;
        private string m_tickerText;
        private double m_tickerUpdatedMs;
        private double m_tickerPixelScroll;
        private Stopwatch m_stopwatch;

        public LevelIntroStage(TheGame theGame, GameStats gameStats)
        {
            m_theGame = theGame;
            m_gameStats = gameStats;
        }

        public void Initialize(GraphicsDeviceManager graphics)
        {
            m_graphics = graphics;
        }

        public void LoadContent()
        {
            ResourceManager content = TheGame.Instance.ResourceManager;
            m_chatMusic = m_theGame.Audio.Request("pandachat");
            m_font = content.Load<SpriteFont>("Fonts/OcrA");
            m_background = content.Load<Texture2D>("background");
            m_planetIcon = content.Load<Texture2D>("PandaChat/PlanetIcon");

            m_eyeSprite = new Sprite(new SpriteSheet(content, "PandaChat/EyeSheet"));
            m_eyeSprite.Position = new Vector2(
                (m_graphics.PreferredBackBufferWidth / 3f - m_eyeSprite.ActualWidth) / 2f,
                (m_graphics.PreferredBackBufferHeight - 695) / 2f);
            m_eyeSprite.Animator.FramesPerSecond = 10;
            m_eyeSprite.Animator.Repeat = false;

            m_bodySprite = new Sprite(content.Load<Texture2D>("PandaChat/Body"));
            m_bodySprite.Position = m_eyeSprite.Position + new Vector2(15, 168);

            m_mouthSprite = new Sprite(new SpriteSheet(content, "PandaChat/MouthSheet"));
            m_mouthSprite.Position = m_eyeSprite.Position + new Vector2(0, 160);
            m_mouthSprite.Animator.FramesPerSecond = 18;
            m_mouthSprite.Animator.Repeat = false;

            m_flameSprite = new Sprite(new SpriteSheet(content, "PandaChat/FlameSheet"));
            m_flameSprite.Position = m_eyeSprite.Position + new Vector2(0, 476);
            m_flameSprite.Animator.FramesPerSecond = 8;
            m_flameSprite.Animator.Enabled = true;

            m_watchSprite = new Sprite(new SpriteSheet(content, "PandaChat/WatchSheet"));
            m_watchSprite.Position = m_bodySprite.Position + new Vector2(277, 107);
            m_watchSprite.Animator.FramesPerSecond = 10;
            m_watchSprite.Animator.Enabled = true;
        }

        public void Update(GameTime gameTime)
        {
            if (JustStarted)
            {
                m_stopwatch = Stopwatch.StartNew();
                m_chatMusic.Play(forceRestart: true);
                m_tickerUpdatedMs = gameTime.TotalGameTime.TotalMilliseconds;
                JustStarted = false;
            }

            bool anyButtonPressed = IsSkipStageInput();
            if (!m_hadNoInputEvents)
                m_hadNoInputEvents = !anyButtonPressed;
            else if (anyButtonPressed)
            {
                m_theGame.GameStage = GameStage.MainGame;
                return;
            }
            
            m_mouthSprite.Animator.Update(gameTime);
            m_flameSprite.Animator.Update(gameTime);
            m_watchSprite.Animator.Update(gameTime);
            m_eyeSprite.Animator.Update(gameTime);

            UpdateTicker(gameTime);

            double stageTimeSecs = m_stopwatch.Elapsed.TotalSeconds;

            // m_totalStageSecs is 19 + 3 = 22 seconds, which keeps the full chat on screen for 3
            // seconds after the reveal ends.
            if (stageTimeSecs >= m_totalStageSecs)
            {
                m_theGame.GameStage = GameStage.MainGame;
                return;
            }

            // For example, 380 characters over 19 seconds give 20 per second, so 110 are shown at
            // 5.5 seconds. The cap keeps the count within m_chars.
            m_visibleCharacterCount = Math.Min((int)(stageTimeSecs * m_charactersPerSecond), m_chars.Count);
            if (m_visibleCharacterCount < m_chars.Count)
            {
                // The next character to appear drives the face. A full stop restarts the eye
                // animation from frame 0, and a lowercase vowel starts the mouth when it is idle.
                string current = m_chars[m_visibleCharacterCount].Item1;
                if (current == ".")
                {
                    m_eyeSprite.Animator.Frame = 0;
                    m_eyeSprite.Animator.Enabled = true;
                }
                else
                {
                    if (!m_mouthSprite.Animator.Enabled && m_vowels.Any(o => o == current))
                        m_mouthSprite.Animator.Enabled = true;
                }
            }
        }

        private void UpdateTicker(GameTime gameTime)
        {
            if (string.IsNullOrEmpty(m_tickerText))
                return;

            // The scroll is the time since the last rotation at 50 px per second. Whenever it
            // passes the first character's width, that width is subtracted and the character moves
            // to the end, so the text loops. For example, a 12-pixel character after 0.3 s gives
            // 15 px, one rotation and 3 px left for drawing.
            double totalSecs = (gameTime.TotalGameTime.TotalMilliseconds - m_tickerUpdatedMs) / 1000;
            m_tickerPixelScroll = totalSecs * TickerPixelsPerSecond;
            while (m_tickerPixelScroll >= m_tickerCharWidth[m_tickerText[0]])
            {
                m_tickerPixelScroll -= m_tickerCharWidth[m_tickerText[0]];
                m_tickerText = m_tickerText.Substring(1) + m_tickerText[0];
                m_tickerUpdatedMs = gameTime.TotalGameTime.TotalMilliseconds;
            }
        }

        private static bool IsSkipStageInput()
        {
            // Skip input is the gamepad A button or the Space key.
            return GamePads.IsPressed(Buttons.A) || Keyboard.GetState().IsKeyDown(Keys.Space);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Background is too large to draw all visible area in one shot.
            // Crop orientation will have to be changed when resolution changes.
            spriteBatch.Draw(m_background,
                Vector2.Zero,
                new Rectangle(0,
                    m_background.Height - m_graphics.PreferredBackBufferHeight,
                    m_background.Width,
                    m_graphics.PreferredBackBufferHeight),
                Color.White);
            // The body is drawn first, so the flame, eye, mouth and watch sprites lie over it.
            spriteBatch.Draw(m_bodySprite, Color.White);
            spriteBatch.Draw(m_flameSprite, Color.White);
            spriteBatch.Draw(m_eyeSprite, Color.White);
            spriteBatch.Draw(m_mouthSprite, Color.White);
            spriteBatch.Draw(m_watchSprite, Color.White);

            // Only revealed characters are drawn, each at its precomputed position.
            for (int i = 0; i < m_visibleCharacterCount; i++)
            {
                var kv = m_chars[i];
                spriteBatch.DrawString(m_font, kv.Item1, kv.Item2, Color.White);
            }

            DrawTicker(spriteBatch);
        }

        private void DrawTicker(SpriteBatch spriteBatch)
        {
            if (string.IsNullOrEmpty(m_tickerText))
                return;

            // Icon must be square and fit inside this rect
            Rectangle square = new Rectangle(250, m_graphics.PreferredBackBufferHeight - 80 - 40, 80, 80);
            // The 80-pixel square sits at x 250 and 40 px above the bottom edge. The icon is inset
            // 6 px on each side, which makes it 68 by 68.
            Rectangle iconRect = square;
            iconRect.Inflate(-6, -6);
            // Text must be above black box
            Rectangle headerRect = new Rectangle(square.Right, square.Top, m_graphics.PreferredBackBufferWidth - square.Right, 40);
            // Text will be drawn here
            Rectangle textRect = new Rectangle(headerRect.Left, headerRect.Bottom, headerRect.Width, headerRect.Height);
            // A red 40-pixel header band and a black text band of the same size run from the
            // square to the right screen edge. The ticker is shifted left by the current scroll,
            // and the square and icon are drawn last, covering any text scrolled past the band's
            // left edge.
            spriteBatch.DrawFilledRect(headerRect, Color.Red);
            spriteBatch.DrawFilledRect(textRect, Color.Black);
            spriteBatch.DrawString(m_font, "Panda Information Network", new Vector2(headerRect.Left + 16, headerRect.Top + 8), Color.White);
            spriteBatch.DrawString(m_font, m_tickerText, new Vector2((float)(textRect.Left - m_tickerPixelScroll), textRect.Top + 8), Color.White);
            spriteBatch.DrawFilledRect(square, Color.White);
            spriteBatch.Draw(m_planetIcon, iconRect, Color.White);
        }

        public bool JustStarted { private get; set; }

        public void OnEnter()
        {
            // A level without chat skips the stage before any state is prepared.
            if (string.IsNullOrEmpty(LevelData.LevelChat))
            {
                m_theGame.GameStage = GameStage.MainGame;
                return;
            }

            // Lines wrap at half the back buffer width.
            CalculateCharacterPositions(SplitLevelChatIntoLines(m_graphics.PreferredBackBufferWidth / 2.0f));

            m_totalStageSecs = MusicLengthSecs + PaddingAtEndOfLevelSecs;
            // The whole chat is revealed by the end of the 19-second track, whatever its length.
            m_charactersPerSecond = 1.0 * m_chars.Count / MusicLengthSecs;
            m_visibleCharacterCount = 0;
            m_hadNoInputEvents = false;
            m_tickerPixelScroll = 0;

            m_tickerText = LevelData.LevelTicker;
            if (!string.IsNullOrEmpty(m_tickerText))
            {
                // The ticker is repeated until it is at least the screen width. For example, a
                // 500-pixel text on a 1280-pixel screen becomes three copies, 1500 px wide.
                while (m_font.MeasureString(m_tickerText).X < m_graphics.PreferredBackBufferWidth)
                    m_tickerText += LevelData.LevelTicker;

                foreach (char c in m_tickerText.Distinct().Where(o => !m_tickerCharWidth.ContainsKey(o)))
                    m_tickerCharWidth[c] = m_font.MeasureString(c.ToString()).X;
            }
        }

        private void CalculateCharacterPositions(IList<string> linesToDisplay)
        {
            m_chars.Clear();
            float textHeightPx = m_font.MeasureString("A").Y;

            // The block of lines, each one text height plus 10 px, is centred vertically, and the
            // blank separator lines count toward its height.
            float yPosition = (m_graphics.PreferredBackBufferHeight - linesToDisplay.Count * (textHeightPx + LineSpacing)) / 2.0f;
            foreach (string line in linesToDisplay)
            {
                double maxWidth = m_graphics.PreferredBackBufferWidth / 2.0;
                // Each line is centred in a column half the screen wide that starts a third of the
                // way across. On a 1280-pixel screen, a 400-pixel line starts at 426.7 + 120 =
                // 546.7.
                double xPosition = m_graphics.PreferredBackBufferWidth / 3.0 + (maxWidth - m_font.MeasureString(line).X) / 2.0;
                foreach (char c in line)
                {
                    m_chars.Add(new Pair<string, Vector2>(c.ToString(), new Vector2((float)xPosition, yPosition)));
                    // Each character advances the position by its own measured width.
                    xPosition += m_font.MeasureString(c.ToString()).X;
                }
                yPosition += textHeightPx + LineSpacing;
            }
        }

        private IList<string> SplitLevelChatIntoLines(float maxLineWidth)
        {
            // RemoveEmptyEntries drops empty paragraphs, and below it drops runs of spaces.
            string[] paragraphs = LevelData.LevelChat.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var lines = new List<string>(20);

            foreach (string p in paragraphs)
            {
                string[] words = p.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string thisLine = string.Empty;
                float width = 0;
                // Each word keeps a trailing space. A line is closed only after its width exceeds
                // the limit, so the word that crosses the limit stays on that line and a line can
                // end up wider than maxLineWidth.
                foreach (string word in words.Select(o => o + " "))
                {
                    float wordWidth = m_font.MeasureString(word).X;
                    width += wordWidth;
                    thisLine += word;
                    if (width > maxLineWidth)
                    {
                        lines.Add(thisLine.Trim());
                        thisLine = string.Empty;
                        width = 0;
                    }
                }

                thisLine = thisLine.Trim();
                if (!string.IsNullOrEmpty(thisLine))
                    lines.Add(thisLine);

                // A blank line follows every paragraph, the last one included, and it adds no
                // characters to m_chars.
                lines.Add(string.Empty);
            }

            return lines;
        }

        public void OnExit()
        {
            // With the ticker cleared, UpdateTicker and DrawTicker do nothing until OnEnter sets
            // it again.
            m_tickerText = string.Empty;
        }

        private LevelData LevelData
        {
            // Level counts from 1 and wraps over the level list, so level 5 with 4 levels uses
            // index 0.
            get { return m_theGame.Levels[(m_gameStats.Level - 1) % m_theGame.Levels.Length]; }
        }
    }
}
