/*
 * Collects each frame's UI input from Rewired players and the mouse into one `UIInput` record.
 * `GetInput` first clears the per-frame flags. It then merges buttons and directions from one
 * player, or from every player, through `GetControllerInput`. Next it turns held directions into
 * timed repeat steps in `PostprocessControllerInputs`, and finally adds mouse buttons and
 * movement. The device that reported input last sets `InputType` and `LastPlayerDeviceID`. The
 * same `UIInput` must be passed in every frame, because the previous mouse position, the repeat
 * timers and the `LastInput` counter carry over between calls.
 */
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;
using Rewired;
using System.Collections.Generic;
using Quantum;
using UnityEngine;
using Player = Rewired.Player;
using Input = UnityEngine.Input;

/// <summary>
/// Down, Up and Navigate flags are one-frame events. The Hold flags are true for as long as a
/// direction is held.
/// </summary>
public class UIInput
{
    public InputType InputType;

    public bool ConfirmDown;
    public bool ConfirmUp;
    public bool AbortDown;
    public bool AbortUp;
    public bool ActionTop1;
    public bool ActionTop2;

    public bool Start;
    public bool Back;

    public bool NavigateRight;
    public bool NavigateLeft;
    public bool NavigateUp;
    public bool NavigateDown;

    public bool HoldNavigateRight;
    public bool HoldNavigateLeft;
    public bool HoldNavigateUp;
    public bool HoldNavigateDown;

    public int NavigateHorizontal;
    public int NavigateVertical;

    public Vector2 MousePosition;
    public int MouseHoverIndex;
    public bool MouseDown;
    public bool MouseUp;
    public bool Mouse;

    /// <summary>
    /// Seconds since the last frame with any input; `GetInput` resets it to 0 or adds `deltaTime`.
    /// </summary>
    public float LastInput;
    public int LastPlayerDeviceID;
    public bool AnyInput;
    public bool AnyButton;

    /// <summary>
    /// Countdown timers for held-direction repeats. They persist across frames, and neither `Reset`
    /// nor `Neutralize` clears them.
    /// </summary>
    public float NextRepeatNavigateRight;
    public float NextRepeatNavigateLeft;
    public float NextRepeatNavigateUp;
    public float NextRepeatNavigateDown;

	/// <summary>
	/// Clears the per-frame state, including the mouse position. It keeps `InputType`, `LastInput`,
	/// `LastPlayerDeviceID`, `AnyInput`, `AnyButton` and the repeat timers; `GetInput` recomputes
	/// the two Any flags itself after calling this.
	/// </summary>
	public void Reset()
	{
		Back = Start = AbortDown = AbortUp = ConfirmDown = ConfirmUp = ActionTop1 = ActionTop2 = false;
		NavigateRight = NavigateLeft = NavigateUp = NavigateDown = false;
		HoldNavigateRight = HoldNavigateLeft = HoldNavigateUp = HoldNavigateDown = false;
        NavigateHorizontal = NavigateVertical = 0;
		MousePosition = Vector2.zero;
		MouseDown = MouseUp = Mouse = false;
    }

    /// <summary>
    /// Unlike `Reset`, this keeps `MousePosition`, so the next `GetInput` measures movement from
    /// the stored point. It also clears `AnyInput` and `AnyButton`.
    /// </summary>
    public void Neutralize()
    {
        Back = Start = AbortDown = AbortUp = ConfirmDown = ConfirmUp = ActionTop1 = ActionTop2 = false;
        NavigateRight = NavigateLeft = NavigateUp = NavigateDown = false;
        HoldNavigateRight = HoldNavigateLeft = HoldNavigateUp = HoldNavigateDown = false;
        NavigateHorizontal = NavigateVertical = 0;
        MouseDown = MouseUp = Mouse = false;
        AnyInput = AnyButton = false;
    }

    /// <summary>
    /// Zeroing the position means the next `GetInput` treats the whole cursor offset from the
    /// origin as movement. A cursor more than 3 pixels from (0,0) therefore counts as mouse input
    /// once.
    /// </summary>
    public void ResetMouse()
	{
		MousePosition = Vector2.zero; 
		MouseDown = MouseUp = Mouse = false;
	}
}

public static class InputHandler
{

    /// <summary>
    /// A snapshot of `ReInput.players.Players`, taken when the class is first used.
    /// </summary>
    public static readonly List<Player> RewiredPlayers;
	/// <summary>
	/// The last player in the list whose controllers include a keyboard; it stays null if there is
	/// none.
	/// </summary>
	public static readonly Player KeyboardPlayer;

	private const float MIN_MOUSEMOVEMENT = 3;
    /// <summary>
    /// Holds the square of the threshold (9), because it is compared against `sqrMagnitude`. A move
    /// counts only when it is longer than 3 pixels.
    /// </summary>
    private const float MIN_MOUSEMOVEMENT_SQRT = MIN_MOUSEMOVEMENT * MIN_MOUSEMOVEMENT;

	/// <summary>
	/// Runs on first access to `InputHandler`, so `ReInput.players` must be available by then.
	/// </summary>
	static InputHandler()
	{
		RewiredPlayers = new List<Player>(ReInput.players.Players);

		for (int i = 0; i < RewiredPlayers.Count; i++)
		{
			if (RewiredPlayers[i].controllers.hasKeyboard)
			{
				KeyboardPlayer = RewiredPlayers[i];
			}
		}
    }

    public static void GetInput(ref UIInput uiInput, float deltaTime)
	{
		// A null player makes the full overload read every player in `RewiredPlayers`.
		GetInput(ref uiInput, (Player)null, deltaTime);
	}

    public static void GetInput(ref UIInput uiInput, int playerID, float deltaTime)
    {
		Player rewiredPlayer = ReInput.players.GetPlayer(playerID);
        GetInput(ref uiInput, rewiredPlayer, deltaTime);
    }

    /// <summary>
    /// Calculates inputs based on parameter player or, if null, all RewiredPlayers.
    /// </summary>
    /// <param name="uiInput"></param>
    /// <param name="player"></param>
    /// <param name="deltaTime"></param>
    /// <param name="onlyControllerInput">No mouse input</param>
    public static void GetInput(ref UIInput uiInput, Player player, float deltaTime, bool onlyControllerInput = false)
	{
		// The previous position is copied out before `Reset` zeroes it; movement is measured
		// against this copy.
		var MousePosition = uiInput.MousePosition;
		uiInput.Reset();

		bool controllerInput = false, keyboardInput = false;
		if (player == null)
		{
			// Each player's input is OR-ed into the same record. When several players report input
			// in one frame, the last one in the list decides `InputType` and `LastPlayerDeviceID`.
			for (int i = 0; i < RewiredPlayers.Count; i++)
			{
				var p = RewiredPlayers[i];
                if (GetControllerInput(ref uiInput, p))
				{
					// A player with a keyboard and no joystick counts as keyboard input; any other
					// player counts as a controller.
					if (GetInputType(p) == ControllerType.Noncontroller)
					{
						keyboardInput = true;
						uiInput.InputType = InputType.Keyboard;
					}
					else
					{
						controllerInput = true;
						uiInput.InputType = InputType.Controller;
					}
					uiInput.LastPlayerDeviceID = p.id;
				}
			}
		}
		else
		{
			if (GetControllerInput(ref uiInput, player))
			{
				if (GetInputType(player) == ControllerType.Noncontroller)
				{
					keyboardInput = true;
					uiInput.InputType = InputType.Keyboard;
				}
				else
				{
					controllerInput = true;
					uiInput.InputType = InputType.Controller;
				}
				uiInput.LastPlayerDeviceID = player.id;
			}
		}



		// Runs once, after all players are merged, so held directions from any player drive a
		// single repeat timer per direction.
		PostprocessControllerInputs(ref uiInput, deltaTime);

		// `GetControllerInput` also reports held directions as input, so `AnyButton` stays true
		// while a direction is held.
		uiInput.AnyButton = controllerInput || keyboardInput;

		bool mouseInput = false;

		// When mouse input is skipped, `MousePosition` stays zero from `Reset` and all mouse flags
		// stay false.
		if (!onlyControllerInput)
		{
			uiInput.MousePosition = Input.mousePosition;
			var posDelta = (uiInput.MousePosition - MousePosition).sqrMagnitude;

			// Mouse buttons 0 to 2 (left, right and middle) are OR-ed together.
			for (int i = 0; i <= 2; i++)
			{
				uiInput.MouseUp |= Input.GetMouseButtonUp(i);
				uiInput.MouseDown |= Input.GetMouseButtonDown(i);
				uiInput.Mouse |= Input.GetMouseButton(i);
			}

			var mouseButtonInput = uiInput.MouseDown || uiInput.MouseUp;
			uiInput.AnyButton |= mouseButtonInput;
			// Mouse input means movement beyond the threshold, or a press or release. A button
			// held still sets `Mouse` but does not count as input.
			mouseInput = posDelta > MIN_MOUSEMOVEMENT_SQRT;
			mouseInput |= mouseButtonInput;

			if (mouseInput)
			{
				// Stores the list index of the first player with a mouse, or -1 when no player has
				// one.
				uiInput.LastPlayerDeviceID = RewiredPlayers.FindIndex(p => p.controllers.hasMouse);
				// Set after the controller pass, so mouse activity overrides the controller type
				// in the same frame.
				uiInput.InputType = InputType.Mouse;
			}
		}
		uiInput.AnyInput = controllerInput || mouseInput || keyboardInput;
		if (uiInput.AnyInput)
		{
			// Any input restarts the idle counter; otherwise it grows by `deltaTime` each call.
			uiInput.LastInput = 0;
		}
		else
		{
			uiInput.LastInput += deltaTime;
		}
	}

	/// <summary>
	/// Adds one player's state to `uiInput` with OR, so calls for several players accumulate.
	/// Navigate flags are set only on the frame a direction is pressed; the Hold flags cover every
	/// frame it is held. Returns true on any press, release or held direction.
	/// </summary>
	public static bool GetControllerInput(ref UIInput uiInput, Player rewiredPlayer)
	{
		bool controllerInput = false;


		bool confirmDown = rewiredPlayer.GetButtonDown((int)KeyCodes.UiAccept);
		bool confirmUp = rewiredPlayer.GetButtonUp((int)KeyCodes.UiAccept);
		bool abortDown = rewiredPlayer.GetButtonDown((int)KeyCodes.UiAbort);
		bool abortUp = rewiredPlayer.GetButtonUp((int)KeyCodes.UiAbort);
		bool start = rewiredPlayer.GetButtonDown((int)GameAction.Pause);
		bool back = rewiredPlayer.GetButtonDown((int)GameAction.WorldPause);
		bool actionTop1 = rewiredPlayer.GetButtonDown((int)KeyCodes.ActionTop1);
		bool actionTop2 = rewiredPlayer.GetButtonDown((int)KeyCodes.ActionTop2);
		// The positive side of the `UiRight` axis is right and the negative side is left; on
		// `UiUp`, positive is up.
		bool holdNavigateHorizontalUp = rewiredPlayer.GetButton((int)KeyCodes.UiRight);
		bool holdNavigateHorizontalDown = rewiredPlayer.GetNegativeButton((int)KeyCodes.UiRight);
		bool holdNavigateVerticalUp = rewiredPlayer.GetButton((int)KeyCodes.UiUp);
		bool holdNavigateVerticalDown = rewiredPlayer.GetNegativeButton((int)KeyCodes.UiUp);

		uiInput.ConfirmDown |= confirmDown;
		uiInput.ConfirmUp |= confirmUp;
		uiInput.AbortDown |= abortDown;
		uiInput.AbortUp |= abortUp;
		uiInput.Start |= start;
		uiInput.Back |= back;
		uiInput.ActionTop1 |= actionTop1;
		uiInput.ActionTop2 |= actionTop2;
		uiInput.HoldNavigateRight |= holdNavigateHorizontalUp;
		uiInput.HoldNavigateLeft |= holdNavigateHorizontalDown;
		uiInput.HoldNavigateUp |= holdNavigateVerticalUp;
		uiInput.HoldNavigateDown |= holdNavigateVerticalDown;

		if (rewiredPlayer.GetButtonDown((int)KeyCodes.UiRight))
		{
			uiInput.NavigateHorizontal = 1;
			uiInput.NavigateRight = true;
		}

		// If right and left are both pressed in one frame (for example, by two players), both
		// flags end up true and `NavigateHorizontal` keeps the value from the later check, -1.
		if (rewiredPlayer.GetNegativeButtonDown((int)KeyCodes.UiRight))
		{
			uiInput.NavigateHorizontal = -1;
			uiInput.NavigateLeft = true;
		}

		if (rewiredPlayer.GetButtonDown((int)KeyCodes.UiUp))
		{
			uiInput.NavigateVertical = 1;
			uiInput.NavigateUp = true;
		}

		if (rewiredPlayer.GetNegativeButtonDown((int)KeyCodes.UiUp))
		{
			uiInput.NavigateVertical = -1;
			uiInput.NavigateDown = true;
		}

		controllerInput = controllerInput || confirmDown || confirmUp || abortDown || abortUp || start || back || actionTop1 || actionTop2
			|| holdNavigateHorizontalUp || holdNavigateHorizontalDown || holdNavigateVerticalUp || holdNavigateVerticalDown;

		return controllerInput;
	}

	public static void PostprocessControllerInputs(ref UIInput uiInput, float deltaTime)
	{
		PostprocessControllerAxis(ref uiInput.NavigateRight, ref uiInput.HoldNavigateRight, ref uiInput.NextRepeatNavigateRight, deltaTime);
		PostprocessControllerAxis(ref uiInput.NavigateLeft, ref uiInput.HoldNavigateLeft, ref uiInput.NextRepeatNavigateLeft, deltaTime);
		PostprocessControllerAxis(ref uiInput.NavigateUp, ref uiInput.HoldNavigateUp, ref uiInput.NextRepeatNavigateUp, deltaTime);
		PostprocessControllerAxis(ref uiInput.NavigateDown, ref uiInput.HoldNavigateDown, ref uiInput.NextRepeatNavigateDown, deltaTime);
	}

	/// <summary>
	/// On a fresh press, the hold flag is cleared for this frame and a 0.2 s initial delay is
	/// armed. While the direction stays held, the timer counts down, and each time it reaches 0 one
	/// navigate step is emitted and 0.15 s is added. A press at t=0 held steadily gives steps near
	/// 0.2, 0.35 and 0.5 s. Adding to the timer rather than setting it keeps overshoot from
	/// shifting the rhythm.
	/// </summary>
	private static void PostprocessControllerAxis(ref bool NavigateRight, ref bool HoldNavigateRight, ref float NextRepeatNavigateRight, float deltaTime)
	{
		if (NavigateRight)
		{
			HoldNavigateRight = false;
			NextRepeatNavigateRight = 0.2f;
		}
		else if (HoldNavigateRight)
		{
			NextRepeatNavigateRight -= deltaTime;
			if (NextRepeatNavigateRight <= 0)
			{
				NavigateRight = true;
				NextRepeatNavigateRight += 0.15f;
			}
		}
	}

	public static ControllerType GetInputType(int playerID)
	{
		return GetInputType(ReInput.players.GetPlayer(playerID));
	}

	/// <summary>
	/// Only "no joystick and has keyboard" counts as Noncontroller. A player with neither a
	/// joystick nor a keyboard is reported as Controller.
	/// </summary>
	public static ControllerType GetInputType(Player player)
	{
		var controllerHelper = player.controllers;
		if (controllerHelper.joystickCount == 0 && controllerHelper.hasKeyboard)
		{
			return ControllerType.Noncontroller;
		}

		return ControllerType.Controller;
	}

	/// <summary>
	/// Extension method that maps the start setting's `DeviceIndex` to a Rewired player.
	/// </summary>
	public static Player GetDevicePlayer(this PlayerStartSetting setting)
	{
		return ReInput.players.GetPlayer(setting.DeviceIndex);
	}

	public static unsafe Player GetDevicePlayer(Frame f, Quantum.Player* player)
	{
		// Takes the device index from the frame's local input for this Quantum player.
		return ReInput.players.GetPlayer(Quantum.Retimed.Systems.InputSystem.GetLocalInput(f, player).DeviceIndex);
	}
}
