namespace GameLibrary
{
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Input;

  public static class GamePads
  {
    /// <summary>
    /// When this is not null, don't read input from other players.
    /// </summary>
    private static int? s_focusedPlayer;

    /// <summary>
    /// Get a fresh state of all gamepads.
    /// </summary>
    public static GamePads.States GetState()
    {
      return new GamePads.States();
    }

    /// <summary>
    /// Prevent reading data from players other than the specified one.
    /// </summary>
    public static void SetFocusedPlayer(PlayerIndex? player)
    {
      // A null argument focuses player one rather than clearing the focus, so once set, focus is
      // never released by this method.
      if (player == null)
      {
        player = PlayerIndex.One;
      }

      s_focusedPlayer = (int?)player;
    }

    /// <summary>
    /// Check if one gamepad has a specific button pressed. 
    /// You can explicitly focus a gamepad by using SetFocusedPlayer.
    /// </summary>
    public static bool IsPressed(States states, Buttons button)
    {
      if (s_focusedPlayer != null)
      {
        // With a focused player, other pads are ignored and the last-pressed player is not
        // updated.
        return states.State[s_focusedPlayer.Value].IsButtonDown(button);
      }

      // Pads are scanned in order one to four; the first pad holding the button wins and is
      // recorded for SetFocusedPlayerFromPreviousButtonPress.
      for (int i = 0; i < states.State.Length; ++i)
      {
        GamePadState state = states.State[i];
        
        if (state.IsButtonDown(button))
        {
          s_lastButtonPressedBy = (PlayerIndex)i;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Check if one of the gamepads has a specific button pressed.
    /// </summary>
    public static bool IsPressed(Buttons button)
    {
      return IsPressed(GetState(), button);
    }

    /// <summary>
    /// Check if one gamepad has left button pressed or stick on the left position.
    /// </summary>
    public static bool IsDirectionLeft(States states)
    {
      // Direction checks ignore the focused player and accept any pad. The stick threshold of 0.2
      // keeps small resting drift from counting as a press.
      foreach (GamePadState state in states.State)
      {
        if (state.DPad.Left == ButtonState.Pressed || state.ThumbSticks.Left.X < -0.2)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Check if one gamepad has right button pressed or stick on the right position.
    /// </summary>
    public static bool IsDirectionRight(States states)
    {
      foreach (GamePadState state in states.State)
      {
        if (state.DPad.Right == ButtonState.Pressed || state.ThumbSticks.Left.X > 0.2)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Check if one gamepad has up button pressed or stick on the up position.
    /// </summary>
    public static bool IsDirectionUp(States states)
    {
      foreach (GamePadState state in states.State)
      {
        if (state.DPad.Up == ButtonState.Pressed || state.ThumbSticks.Left.Y > 0.2)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Check if one gamepad has down button pressed or stick on the down position.
    /// </summary>
    public static bool IsDirectionDown(States states)
    {
      foreach (GamePadState state in states.State)
      {
        if (state.DPad.Down == ButtonState.Pressed || state.ThumbSticks.Left.Y < -0.2)
        {
          return true;
        }
      }

      return false;
    }

    public static GamePadThumbSticks FocusedThumbSticks(States states)
    {
      return GetFocusedState(states).ThumbSticks;
    }

    public static GamePadDPad FocusedDPad(States states)
    {
      return GetFocusedState(states).DPad;
    }

    /// <summary>
    /// Without a focused player this returns a default state, so sticks read zero and the pad reads
    /// nothing pressed.
    /// </summary>
    private static GamePadState GetFocusedState(States states)
    {
      if (s_focusedPlayer != null)
      {
        return states.State[s_focusedPlayer.Value];
      }

      return EmptyGamePadState;
    }

    /// <summary>
    /// Set the current focused player to the last one which used a button.
    /// </summary>
    public static void SetFocusedPlayerFromPreviousButtonPress()
    {
      // Defaults to player one if no button press has been seen yet.
      SetFocusedPlayer(s_lastButtonPressedBy);
    }

    public static void StopAllVibration()
    {
      // All four player slots are cleared, whether or not a pad is connected.
      for (int i = 0; i < 4; ++i)
      {
        GamePad.SetVibration((PlayerIndex)i, 0, 0);
      }
    }

    public static void SetVibration(float motorSpeed)
    {
      // Vibrates player one when nothing is focused; both motors get the same speed.
      PlayerIndex player = s_focusedPlayer == null ? PlayerIndex.One : (PlayerIndex)s_focusedPlayer.Value;
      GamePad.SetVibration(player, motorSpeed, motorSpeed);
    }

    /// <summary>
    /// Data container for storing the state of all game pads.
    /// </summary>
    public class States
    {
      public GamePadState[] State { get; private set; }
      public States()
      {
        // Captured once at construction, so all checks against one States object see the same
        // frame's snapshot.
        this.State = new GamePadState[] { GamePad.GetState(PlayerIndex.One), GamePad.GetState(PlayerIndex.Two), GamePad.GetState(PlayerIndex.Three), GamePad.GetState(PlayerIndex.Four) };
      }
    }

    private static readonly GamePadState EmptyGamePadState = new GamePadState();
    
    /// <summary>
    /// Used when determinig which player is focused. This is the last used one.
    /// </summary>
    private static PlayerIndex s_lastButtonPressedBy = PlayerIndex.One;
  }

}
