/*
 * Feeds UserInputDetector a thrust state in which the A button or the Space key counts as active.
 * Each poll also writes the static IsThrusting flag, which Panda reads and clears.
 */
using GameLibrary;
using Microsoft.Xna.Framework.Input;

namespace LunarPanda.Objects {

    public class ThrustInputDetector : UserInputDetector {

        public ThrustInputDetector() : base(GetInputState) {
        }

        private static State GetInputState() {
            // are we thrusting?
            if (GamePads.IsPressed(Buttons.A) ||
                Keyboard.GetState().IsKeyDown(Keys.Space)) {
              IsThrusting = true;
              return State.Active;
            }

            IsThrusting = false;
            return State.Inactive;
        }

        public static bool IsThrusting { get; set; }
    }
}
