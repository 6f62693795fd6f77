/*
 * Runs the per-frame character selection step: it advances the Quantum world, reads each local
 * slot's device input, and moves that slot through NameEntry, TeamSelection (team mode only),
 * Selected and Ready, sending every accepted change to the simulation as a
 * CharacterSelectionChange command. Unused devices join by pressing accept and take the first
 * local slot still in NameEntry. Gate and exit-arrow tweens follow the simulation's global
 * selection state. Event handlers store the next game state and, when selection finishes, copy the
 * settings of Ready local slots into Game.Current.LocalPlayers.
 */
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using UnityEngine;

public partial class CharacterSelection
{
	private void UpdateSelecting(UIInput uiInput)
	{
		// The world is updated before the verified frame is read; until a verified frame exists,
		// input, joining and gates are all skipped.
		World.Update(1);

		var f = World?.QuantumGame?.Frames?.Verified;
		if (f == null)
		{
			return;
		}

		// While the pause overlay is shown, no input is read and no device can join, but the gates
		// still animate.
		if (!Game.Current.PauseOverlayActive)
		{
			for (int i = 0; i < PlayerSelections.Length; i++)
			{
				var selection = PlayerSelections[i];
				// Skips remote slots, slots without a device (DeviceIndex below 0), and slots
				// flagged IsSendindCharacterSelectedCommand.
				if (!selection.IsLocal || selection.Setting.DeviceIndex < 0 || selection.IsSendindCharacterSelectedCommand)
				{
					continue;
				}

				InputHandler.GetInput(ref _tmpInput, selection.Setting.DeviceIndex, Time.unscaledDeltaTime);
				UpdateRoomSelection(f, i, _tmpInput);
			}

			JoinFreeDevices(f);
		}
		UpdateGates(f);
	}

	/// <summary>
	/// Each Rewired player that pressed UiAccept this frame and passes IsDevicePlayerFree is bound
	/// to the first local slot in NameEntry; if no slot is in NameEntry, the press is ignored.
	/// </summary>
	private void JoinFreeDevices(Frame f)
	{
		var players = InputHandler.RewiredPlayers;
		for (int p = 0; p < players.Count; p++)
		{
			var device = players[p];
			if (!device.GetButtonDown((int)KeyCodes.UiAccept) || !IsDevicePlayerFree(f, device.id))
			{
				continue;
			}

			for (int i = 0; i < PlayerSelections.Length; i++)
			{
				var selection = PlayerSelections[i];
				if (selection.IsLocal && selection.State == CharacterSelectionState.NameEntry)
				{
					// The starting skin cycles by slot: with 4 skins, slot 5 gets skin 1. In team
					// mode the player starts on team 0 with color 0 and must pick a team;
					// otherwise each slot is its own team and takes the skin's default color.
					var skinID = i % Game.Assets.CharacterSkins.Length;
					selection.Setting = new PlayerStartSetting
					{
						DeviceIndex = device.id,
						TeamID = TeamMode == TeamMode.Team ? 0 : i,
						BaseSkinID = skinID,
						SubSkinID = 0,
						ColorID = TeamMode == TeamMode.Team ? 0 : Game.Assets.CharacterSkins[skinID].DefaultColorSkinID,
						ID = QuantumRoom.UserID
					};
					selection.State = TeamMode == TeamMode.Team ? CharacterSelectionState.TeamSelection : CharacterSelectionState.Selected;
					ApplySelection(f, i, true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Works on local state and setting values and writes them back only when something differs,
	/// then plays a sound and sends the change through ApplySelection.
	/// </summary>
	private void UpdateRoomSelection(Frame f, int index, UIInput input)
	{
		var selection = PlayerSelections[index];
		var setting = selection.Setting;
		var skins = Game.Assets.CharacterSkins;
		var state = selection.State;

		switch (state)
		{
			case CharacterSelectionState.TeamSelection:
				if (input.NavigateRight || input.NavigateLeft)
				{
					var teamCount = Mathf.Max(Game.Assets.TeamPipes.Length, 1);
					// Wraps in both directions: with 3 teams, left from team 0 gives (0 + 2) % 3 =
					// 2. teamCount is at least 1, so the modulo never divides by zero. The color
					// index follows the team index.
					setting.TeamID = (setting.TeamID + (input.NavigateRight ? 1 : teamCount - 1)) % teamCount;
					setting.ColorID = setting.TeamID;
				}
				else if (input.ConfirmDown)
				{
					state = CharacterSelectionState.Selected;
				}
				else if (input.AbortDown)
				{
					// Backing out releases the device (DeviceIndex -1), so from then on this slot
					// is skipped in the input loop.
					state = CharacterSelectionState.NameEntry;
					setting.DeviceIndex = -1;
				}
				break;
			case CharacterSelectionState.Selected:
				if (input.NavigateRight || input.NavigateLeft)
				{
					// Same wrap-around for skins; a new skin resets the subskin to 0, and outside
					// team mode the color resets to that skin's default.
					setting.BaseSkinID = (setting.BaseSkinID + (input.NavigateRight ? 1 : skins.Length - 1)) % skins.Length;
					setting.SubSkinID = 0;
					if (TeamMode != TeamMode.Team)
					{
						setting.ColorID = skins[setting.BaseSkinID].DefaultColorSkinID;
					}
				}
				else if ((input.NavigateUp || input.NavigateDown) && f.RuntimeConfig.RoundSettings.AllowSubskinSelection)
				{
					setting.SubSkinID = NextSelectableSubskin(skins[setting.BaseSkinID].Subskins, setting.SubSkinID, input.NavigateUp ? 1 : -1);
				}
				else if (input.ActionTop1 && TeamMode != TeamMode.Team)
				{
					setting.ColorID = (setting.ColorID + 1) % Game.Assets.ColorSkins.Length;
				}
				else if (input.ConfirmDown)
				{
					state = CharacterSelectionState.Ready;
				}
				else if (input.AbortDown)
				{
					// In team mode Abort steps back to team selection and keeps the device;
					// otherwise the slot returns to NameEntry and releases it.
					state = TeamMode == TeamMode.Team ? CharacterSelectionState.TeamSelection : CharacterSelectionState.NameEntry;
					if (state == CharacterSelectionState.NameEntry)
					{
						setting.DeviceIndex = -1;
					}
				}
				break;
			case CharacterSelectionState.Ready:
				if (input.AbortDown)
				{
					state = CharacterSelectionState.Selected;
				}
				break;
		}

		// Only the state and these five fields count as a change; if none differs, no sound plays
		// and no command is sent.
		var stateChanged = state != selection.State;
		var settingChanged = setting.BaseSkinID != selection.Setting.BaseSkinID ||
			setting.SubSkinID != selection.Setting.SubSkinID ||
			setting.ColorID != selection.Setting.ColorID ||
			setting.TeamID != selection.Setting.TeamID ||
			setting.DeviceIndex != selection.Setting.DeviceIndex;

		if (stateChanged || settingChanged)
		{
			selection.State = state;
			selection.Setting = setting;
			Game.PlaySound(input.AbortDown ? Game.Assets.AudioSettings.MenuBack : Game.Assets.AudioSettings.MenuClick);
			ApplySelection(f, index, stateChanged);
		}
	}

	/// <summary>
	/// Steps from current in the given direction with wrap-around and returns the first selectable
	/// subskin, which after a full loop can be current itself. With no selectable entry, or an
	/// empty array, current is returned. Adding subskins.Length * i keeps the sum non-negative for
	/// direction -1: with 4 subskins, current 0 and i 1 gives (0 - 1 + 4) % 4 = 3.
	/// </summary>
	private static int NextSelectableSubskin(Subskin[] subskins, int current, int direction)
	{
		for (int i = 1; i <= subskins.Length; i++)
		{
			var next = (current + direction * i + subskins.Length * i) % subskins.Length;
			if (subskins[next].Selectable)
			{
				return next;
			}
		}

		return current;
	}

	/// <summary>
	/// Refreshes this slot's room view, then sends the slot's current state and setting as a
	/// command from its PlayerID.
	/// </summary>
	private void ApplySelection(Frame f, int index, bool stateChanged)
	{
		var selection = PlayerSelections[index];
		RefreshRoomIfNecessary(f, index, stateChanged, true);
		World.QuantumGame.SendCommand(selection.PlayerID, new CharacterSelectionChange(selection.State, selection.Setting));
	}

	/// <summary>
	/// Gates open when the simulation leaves Selecting and close when it returns. Direction and
	/// sound change only on a transition, tracked in _appliedState; tween values are applied each
	/// frame only while a tween is running.
	/// </summary>
	private unsafe void UpdateGates(Frame f)
	{
		var state = f.Global->CharacterSelection.State;
		var time = Time.time;
		if (state != _appliedState)
		{
			var open = state != SelectionState.Selecting;
			GateTween.SetDirection(open, time);
			ExitArrowTween.SetDirection(open, time);
			GateSound.Play();
			_appliedState = state;
		}

		if (GateTween.IsRunning() || ExitArrowTween.IsRunning())
		{
			SetGateAmbientAndArrows(GateTween.GetValue(time), ExitArrowTween.GetValue(time));
		}
	}

	private void OnGameStateChange(EventOnGameStateChange gameStateChange, IDeterministicGame game)
	{
		// Events from any other game are ignored; the new state is only stored here for later use.
		if (World != null && World.QuantumGame == game)
		{
			_nextState = gameStateChange.NewState;
		}
	}

	private void OnCharacterSelectionFinished(EventOnCharacterSelelectedFinished finished, IDeterministicGame game)
	{
		if (World == null || World.QuantumGame != game)
		{
			return;
		}

		// The local player list is rebuilt from scratch, in slot order, from the Ready local
		// slots, and those slots move to Destroying.
		var localPlayers = Game.Current.LocalPlayers;
		localPlayers.Clear();
		for (int i = 0; i < PlayerSelections.Length; i++)
		{
			var selection = PlayerSelections[i];
			if (selection.IsLocal && selection.State == CharacterSelectionState.Ready)
			{
				localPlayers.Add(selection.Setting);
				selection.State = CharacterSelectionState.Destroying;
				SetRoomState(i, selection.State);
			}
		}
	}
}
