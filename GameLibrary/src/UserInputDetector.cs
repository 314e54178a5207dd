/*
 * Turns polled keyboard and gamepad state into one-shot trigger events for directions, select,
 * pause and quit. Each subclass passes a static poll function that reports Active or Inactive. The
 * base class calls that function on every Update and raises Triggered only for a press that
 * follows a release, so holding an input fires once. The constructor's first poll and Reset both
 * make the next trigger wait for a release. SelectInputDetector and QuitInputDetector also offer a
 * shared, lazily created instance.
 */
using System;

namespace GameLibrary
{
    public class LeftInputDetector : UserInputDetector
    {
        public LeftInputDetector()
            : base(GetInputState)
        {

        }

        /// <summary>
        /// Active while the pad reports left or the Left arrow key is down; the other direction
        /// detectors follow the same pattern.
        /// </summary>
        private static State GetInputState()
        {
            if (GamePads.IsDirectionLeft(GamePads.GetState()) ||
                Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left))
                return State.Active;

            return State.Inactive;
        }
    }

    public class RightInputDetector : UserInputDetector
    {
        public RightInputDetector()
            : base(GetInputState)
        {

        }

        private static State GetInputState()
        {
            if (GamePads.IsDirectionRight(GamePads.GetState()) ||
                Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right))
                return State.Active;

            return State.Inactive;
        }
    }

    public class UpInputDetector : UserInputDetector
    {
        public UpInputDetector()
            : base(GetInputState)
        {

        }

        private static State GetInputState()
        {
            if (GamePads.IsDirectionUp(GamePads.GetState()) ||
                Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up))
                return State.Active;

            return State.Inactive;
        }
    }

    public class DownInputDetector : UserInputDetector
    {
        public DownInputDetector()
            : base(GetInputState)
        {

        }

        private static State GetInputState()
        {
            if (GamePads.IsDirectionDown(GamePads.GetState()) ||
                Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down))
                return State.Active;

            return State.Inactive;
        }
    }

    public class SelectInputDetector : UserInputDetector
    {
        private static SelectInputDetector s_instance;

        /// <summary>
        /// Returns one shared detector created on the first call. The constructor is also public,
        /// so separate instances can exist, each with its own press state.
        /// </summary>
        public static SelectInputDetector Instance()
        {
            return s_instance ?? (s_instance = new SelectInputDetector());
        }

        public SelectInputDetector()
            : base(GetInputState)
        {

        }

        private static State GetInputState()
        {
            var gamePadState = GamePads.GetState();
            var keyboardState = Microsoft.Xna.Framework.Input.Keyboard.GetState();

            // Any one of A, Start, Space or Enter counts as select.
            if (GamePads.IsPressed(gamePadState, Microsoft.Xna.Framework.Input.Buttons.A) ||
                GamePads.IsPressed(gamePadState, Microsoft.Xna.Framework.Input.Buttons.Start) ||
                keyboardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Space) ||
                keyboardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter))
                return State.Active;

            return State.Inactive;
        }

    }

    public class PauseInputDetector : UserInputDetector
    {
        public PauseInputDetector()
            : base(GetInputState)
        {

        }

        private static State GetInputState()
        {
            // Uses the IsPressed overload without an explicit pad state. Escape is also checked by
            // QuitInputDetector, so one key press fires both detectors if both are updated.
            if (GamePads.IsPressed(Microsoft.Xna.Framework.Input.Buttons.Start) ||
                Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
                return State.Active;

            return State.Inactive;
        }
    }

    public class QuitInputDetector : UserInputDetector
    {
        private static QuitInputDetector s_instance;

        /// <summary>
        /// The only way to get a quit detector, because its constructor is private; created on the
        /// first call.
        /// </summary>
        public static QuitInputDetector Instance()
        {
            return s_instance ?? (s_instance = new QuitInputDetector());
        }

        private QuitInputDetector()
            : base(GetInputState)
        {

        }

        private static State GetInputState()
        {
            var gamePadState = GamePads.GetState();
            if (GamePads.IsPressed(gamePadState, Microsoft.Xna.Framework.Input.Buttons.Back) ||
                GamePads.IsPressed(gamePadState, Microsoft.Xna.Framework.Input.Buttons.B) ||
                Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
                return State.Active;

            return State.Inactive;
        }
    }

    // Template Method
    public class UserInputDetector
    {
        /// <summary>
        /// Poll result: whether the input is held right now.
        /// </summary>
        protected enum State { Active, Inactive }

        public event Action Triggered;

        /// <summary>
        /// Supplied by the subclass; called once at construction and once per Update.
        /// </summary>
        private readonly Func<State> m_inputStateFunc;
        /// <summary>
        /// True once a release has been seen since the last trigger; a trigger requires it.
        /// </summary>
        private bool m_previousInputComplete;

        protected UserInputDetector(Func<State> inputStateFunc)
        {
            m_inputStateFunc = inputStateFunc;

            // If the user had already started pressing the key before we started polling,
            // we must wait for them to let go of the key before we record a "trigger."
            m_previousInputComplete = (m_inputStateFunc() == State.Inactive);
        }

        public void Update()
        {
            // Trace: held at construction gives false; Update while still held does nothing; a
            // release sets true; the next press fires Triggered and clears the flag again.
            var currentInputState = m_inputStateFunc();

            if (currentInputState == State.Inactive && !m_previousInputComplete)
                m_previousInputComplete = true;

            else if (currentInputState == State.Active && m_previousInputComplete)
            {
                OnTriggered();
                // Clearing the flag means the input must be released before it can fire again.
                Reset();
            }
        }

        private void OnTriggered()
        {
            // Subscribers run synchronously inside Update.
            if (Triggered != null)
                Triggered();
        }

        /// <summary>
        /// Public, so callers can force the next trigger to wait for a release.
        /// </summary>
        public void Reset()
        {
            m_previousInputComplete = false;
        }
    }

}
