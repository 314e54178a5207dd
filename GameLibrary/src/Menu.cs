/*
 * Shows a list of selectable text items driven by three input detectors: previous, next, and a
 * select detector created internally. Update polls the detectors each tick, and their Triggered
 * callbacks either move the selection past items whose CanSelect is false or mark the current item
 * as accepted. The selection is not stored as an index; it lives in each item's IsSelected flag
 * and is found by scanning the list. Callers poll GetAcceptedIndex and then call Accept to clear
 * the accepted state. Every real selection change plays the select sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.UI;

namespace GameLibrary
{
    public class Menu : UI.GameObjectBase
    {
        // variables
        private readonly List<WobblingFocusableText> m_items = new List<WobblingFocusableText>();
        private readonly UserInputDetector m_previousInputDetector, m_nextInputDetector;
        private readonly ISound m_menuSelect;
        private readonly SelectInputDetector m_selectInputDetector;
        private bool m_isAccepted;

        // events
        public event EventHandler SelectionChanging;

        public Menu(UserInputDetector previousInputDetector, UserInputDetector nextInputDetector, ISound menuSelectSound)
        {
            m_previousInputDetector = previousInputDetector;
            m_nextInputDetector = nextInputDetector;
            previousInputDetector.Triggered += SelectPrevious;
            nextInputDetector.Triggered += SelectNext;

            m_selectInputDetector = new SelectInputDetector();
            m_selectInputDetector.Triggered += OnSelect;

            m_menuSelect = menuSelectSound;

            // A new menu starts both updateable and visible.
            IsUpdateable = IsVisible = true;
        }

        private void OnSelect()
        {
            m_isAccepted = true;
        }

        public int GetAcceptedIndex()
        {
            // Returns -1 until the select detector has triggered since the last Accept or
            // ResetSelection.
            if (!m_isAccepted) return -1;
            return SelectedIndex;
        }

        public void Accept()
        {
            // After this, GetAcceptedIndex returns -1 again until the next select trigger.
            m_isAccepted = false;
            m_selectInputDetector.Reset();
        }

        public virtual void ResetSelection()
        {
            // Selects item 0 directly, without playing the sound or raising SelectionChanging.
            // With no items the loop in InternalItemSelect does not run, so it does not throw on
            // an empty menu.
            InternalItemSelect(0);

            m_isAccepted = false;
            m_previousInputDetector.Reset();
            m_nextInputDetector.Reset();
            m_selectInputDetector.Reset();

            for (int i = 0; i < m_items.Count; i++)
            {
                SetEnabled(i, true);
            }
        }

        private void SelectPrevious()
        {
            var newIndex = SelectedIndex - 1;
            // Steps back over unselectable items but stops at 0, so index 0 is chosen even if it
            // cannot be selected. Example: selected 3, with items 2 and 1 disabled, gives 0. From
            // index 0, newIndex is -1, which is clamped back to 0, and the setter then returns
            // without a sound.
            while (0 < newIndex && !m_items[newIndex].CanSelect)
                newIndex--;
            SelectedIndex = Math.Max(0, newIndex);
        }

        private void SelectNext()
        {
            var newIndex = SelectedIndex + 1;
            // Steps forward over unselectable items, stopping at the last index. Example: with 4
            // items and index 2 disabled, moving on from 1 lands on 3.
            while (newIndex < Count - 1 && !m_items[newIndex].CanSelect)
                newIndex++;
            SelectedIndex = Math.Min(newIndex, m_items.Count - 1);
        }

        public int SelectedIndex
        {
            private get
            {
                //-1: no item selected, otherwise the index of the selected item
                var wobblingFocusableText = m_items.FirstOrDefault(o => o.IsSelected);
                // IndexOf of a null item gives -1, so an empty menu or one with nothing selected
                // reports -1.
                return m_items.IndexOf(wobblingFocusableText);
            }
            set
            {
                if (SelectedIndex == value) return;

                // Only raised when some item was already selected, and it fires before the new
                // item is marked.
                if (SelectedIndex != -1) 
                    OnSelectionChanging();

                // The sound plays for every actual change, including the first selection out of
                // -1.
                m_menuSelect.Play(true);

                InternalItemSelect(value);
            }
        }

        private void OnSelectionChanging()
        {
            if (SelectionChanging != null) SelectionChanging(this, EventArgs.Empty);
        }

        public int Count { get { return m_items.Count; } }

        private void InternalItemSelect(int value)
        {
            for (int i = 0; i < m_items.Count; i++)
            {
                var item = m_items[i];
                // Matches by reference, so an instance added twice is selected at both positions.
                // An out-of-range value throws as soon as the list has any items.
                item.IsSelected = (item == m_items[value]);
            }
        }

        public void Add(WobblingFocusableText text, bool resetSelection = true)
        {
            m_items.Add(text);
            // By default every Add moves the selection back to item 0 and re-enables all items.
            if (resetSelection) ResetSelection();
        }

        public override Layers.Background Background
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (!IsUpdateable) return;

            // The detectors are polled before the items update, so any selection change they
            // trigger is already applied to the items in the same tick.
            m_previousInputDetector.Update();
            m_nextInputDetector.Update();
            m_selectInputDetector.Update();

            for (int i = 0; i < m_items.Count; i++)
                m_items[i].Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, int xOffset, int yOffset)
        {
            if (!IsVisible) return;

            for (int i = 0; i < m_items.Count; i++)
                m_items[i].Draw(spriteBatch, xOffset, yOffset);
        }

        public void Remove(int index)
        {
            // The selection is not adjusted. If the selected item is removed, nothing is selected,
            // and the next previous or next input then moves to index 0.
            m_items.RemoveAt(index);
        }

        public void SetEnabled(int index, bool isEnabled)
        {
            m_items[index].CanSelect = isEnabled;
        }
    }
}
