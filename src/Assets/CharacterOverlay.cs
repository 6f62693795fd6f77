/*
 * Positions a set of character transforms around the screen in menu states and sets the UI colour
 * scheme. It is active in the states listed in ActiveStates. On enter it points BackgroundMask at
 * Background, switches to the pink scheme and starts the main menu track unless it is already
 * playing or scheduled; on exit it reverts to green. Each update eases an offset toward a target
 * chosen by the current state and places each transform from that offset.
 */
using System;
using UnityEngine;

public class CharacterOverlay : MonoBehaviour, IState
{
	public ScreenAlignment[] Alignments;
	public Single            HalfOffset;
	public Single            HiddenOffset;
	private Single           _currentOffset;
	public Single            TransitionSpeed;
	public RectTransform     Background;
	public EGameState[]      ActiveStates;

	[Serializable]
	public struct ScreenAlignment
	{
		public Transform Transform;
		public Vector2   Position;
	}

	public Int32 Priority
	{
		get { return 35; }
	}

	/// <summary>
	/// A linear scan; an empty ActiveStates means the overlay is never active.
	/// </summary>
	public Boolean IsActiveDuringState(EGameState state, Boolean isAllreadyActive)
	{
		for (Int32 i = 0; i < ActiveStates.Length; ++i)
		{
			if (ActiveStates[i] == state)
			{
				return true;
			}
		}

		return false;
	}

	public void Init()
	{
		UIStyle.GlobalSubstate = UIElementSubstate.ColorSchemeGreen;
	}

	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		BackgroundMask.MaskTarget = Background;
		gameObject.SetActive(true);
		UIStyle.GlobalSubstate = UIElementSubstate.ColorSchemePink;

		MusicTrack pursuitTrack = Game.Assets.AudioSettings.MainMenuTrack;
		
		if (MusicSystem.IsTrackPlayingOrScheduled(Game.Current.MenuMusic, pursuitTrack) == false)
		{
			var scheduledTrackIndex = MusicSystem.SwitchMusic(Game.Current.MenuMusic, pursuitTrack);
			MusicSystem.SetLayerID(scheduledTrackIndex, 2);
		}
	}

	public void StateChange(EGameState previouseState, EGameState currentState)
	{
	}

	/// <summary>
	/// Moves the offset toward the target by at most TransitionSpeed × deltaTime without
	/// overshooting. It then places each transform at its viewport point, shifted toward the screen
	/// centre in proportion to its distance from it. For example, Position (0.1, 0.5) with offset 1
	/// adds (0.8, 0) world units. The centre point never moves, and a negative offset pushes
	/// outward.
	/// </summary>
	public void SetCharacters(Single targetOffset)
	{
		Camera UiCamera = Game.Current.References.Camera;

		_currentOffset = Mathf.MoveTowards(_currentOffset, targetOffset, TransitionSpeed * Time.deltaTime);

		for (Int32 i = 0; i < Alignments.Length; ++i)
		{
			Vector3 screenPosition = UiCamera.ViewportToWorldPoint(Alignments[i].Position);
			screenPosition.z = 0;

			screenPosition += (Vector3) (_currentOffset * 2.0f * (Vector2.one * 0.5f - Alignments[i].Position));

			Alignments[i].Transform.position = screenPosition;
		}
	}

	public void StateExit(EGameState previouseState, EGameState currentState)
	{
		gameObject.SetActive(false);
		
		UIStyle.GlobalSubstate = UIElementSubstate.ColorSchemeGreen;
	}
	
	public void StateUpdate(UIInput uiInput)
	{
		// CommunityEvent uses HiddenOffset, MainMenu uses 0, and every other state uses
		// HalfOffset.
		SetCharacters(Game.Current.State switch
								   {
			                           EGameState.CommunityEvent => HiddenOffset,
			                           EGameState.MainMenu       => 0.0f,
			                           _                         => HalfOffset
		                           });
	}
}
