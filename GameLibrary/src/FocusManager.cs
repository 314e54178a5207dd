/*
 * Keeps one shared stack of objects that want focus: Push adds an object at the top unless it is
 * already present, Pop removes it wherever it sits, and HasFocus is true only for the most
 * recently pushed object still in the list.
 */
using System.Collections.Generic;
using System.Linq;
using GameLibrary.UI;

namespace GameLibrary
{
    public class FocusManager
    {
        private static FocusManager s_instance;
        private readonly List<IGameObject> m_focusList;

        public static FocusManager Instance
        {
            get { return s_instance ?? (s_instance = new FocusManager()); }
        }

        private FocusManager()
        {
            m_focusList = new List<IGameObject>();
        }

        public void Push(IGameObject focusable)
        {
            if (!m_focusList.Contains(focusable))
            {
                m_focusList.Add(focusable);
            }
        }

        public void Pop(IGameObject focusable)
        {
            m_focusList.Remove(focusable);
        }

        public bool HasFocus(IGameObject focusable)
        {
            // On an empty list LastOrDefault yields null, so HasFocus(null) is then true.
            return m_focusList.LastOrDefault() == focusable;
        }
    }
}
