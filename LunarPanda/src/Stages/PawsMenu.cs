/*
 * The pause menu that MainGameStage shows while paused, with four items stacked vertically and
 * moved between by up and down input. Update maps each accepted index to an action. Resume calls
 * back into the owning stage's TogglePause. TogglePause calls ResetSelection both when pausing and
 * when resuming, so any confirmation item added by Exit never outlives one pause.
 */
using GameLibrary;
using GameLibrary.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Stages
{
    public class PawsMenu : Menu
    {
        private readonly MainGameStage m_mainGameStage;
        private readonly SpriteFont m_pauseFont;
        private readonly int m_screenCenterX;

        /// <summary>
        /// The font and select sound are loaded through TheGame.Instance in the constructor, so
        /// that content has to be loadable when the menu is created.
        /// </summary>
        public PawsMenu(GraphicsDeviceManager graphics, MainGameStage mainGameStage) : 
            base(new UpInputDetector(), new DownInputDetector(), TheGame.Instance.Audio.Request("menuselect"))
        {
            m_mainGameStage = mainGameStage;
            m_pauseFont = TheGame.Instance.ResourceManager.Load<SpriteFont>("Fonts/Retro41");
            m_screenCenterX = graphics.PreferredBackBufferWidth / 2;
            Add(new WobblingFocusableText(m_pauseFont, "Resume", m_screenCenterX , GetItemY(0)));
            Add(new WobblingFocusableText(m_pauseFont, "Toggle Widescreen", m_screenCenterX , GetItemY(1)));
            Add(new WobblingFocusableText(m_pauseFont, "Restart Level", m_screenCenterX , GetItemY(2)));
            Add(new WobblingFocusableText(m_pauseFont, "Exit to menu", m_screenCenterX , GetItemY(3)));
        }

        private static int GetItemY(int i)
        {
            // Items are spaced 42 pixels apart from y = 510, e.g. item 3 at 636 and the optional
            // fifth item at 678.
            return 510 + i * 42;
        }

        public override void Update(GameTime gameTime)
        {
            // Values outside 0 to 4 fall to the default branch, where only base.Update runs.
            int acceptedIndex = GetAcceptedIndex();
            switch (acceptedIndex)
            {
                case 0:
                    // TogglePause resets this menu's selection before play resumes, so the menu
                    // reopens on Resume.
                    m_mainGameStage.TogglePause();
                    break;
                case 1:
                    Accept();
                    // Each acceptance flips the flag, so repeated presses alternate between narrow
                    // and wide screen.
                    TheGame.Instance.UseNarrowScreen = !TheGame.Instance.UseNarrowScreen;
                    break;
                case 2:
                    TheGame.Instance.RestartStage();
                    break;
                case 3:
                    // The first Exit press adds a "Definitely Exit" confirmation item, disables
                    // Exit and selects the confirmation; only accepting item 4 leaves to the menu.
                    if (Count == 4)
                    {
                        Add(new WobblingFocusableText(m_pauseFont, "Definitely Exit", m_screenCenterX, GetItemY(4)),
                            resetSelection: false);
                        SetEnabled(3, false);
                        SelectedIndex = 4;
                    }
                    Accept();
                    break;
                case 4:
                    // Index 4 is only reachable after case 3 has added the fifth item, since Count
                    // is otherwise 4.
                    Accept();
                    TheGame.Instance.GameStage = GameStage.MenuScreen;
                    break;
                default:
                    base.Update(gameTime);
                    break;
            }
        }

        public override void ResetSelection()
        {

            // Removes the confirmation item so the menu is back to its four entries when reopened.
            if (Count == 5)
            {
                Remove(4);   
            }
            base.ResetSelection();
        }
    }
}
