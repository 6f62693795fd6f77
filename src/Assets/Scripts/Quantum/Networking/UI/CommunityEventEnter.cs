/*
 * Screen for entering a community event room name. The create and join handlers pass the
 * upper-cased text to CommunityEvent, and every update checks the lobby. Once in a lobby, it
 * switches to the CommunityEvent state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommunityEventEnter : MonoBehaviour, IState
{
	public InputField RoomName;
	public GameObject BackButton;

	public int Priority => 50;

	public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) =>
		state == EGameState.CommunityEventEnter;

	public void StateEnter(EGameState previousState, EGameState currentState)
	{
        var communityEvent = Game.Current.References.CommunityEvent; 
        // Leaving on back navigation matters because StateUpdate would otherwise see the lobby and
        // jump straight back to CommunityEvent.
        if (Game.Current.IsNavigatingBack)
        {
	        communityEvent.Leave();
        }

        UpdateUI();
	}

	public void StateUpdate(UIInput uiInput)
	{
		UpdateUI();
		if (Game.Current.References.CommunityEvent.IsInLobby())
                {
                    Game.ChangeGameState(EGameState.CommunityEvent);
                }
	}

	private void UpdateUI()
	{
		var communityEvent = Game.Current.References.CommunityEvent;
		var quantumRoom = Game.Current.References.QuantumRoom;
	}

	public void CreateRoom()
	{
		// Upper-casing gives create and join the same name regardless of case, e.g. "abc" and
		// "ABC" reach one lobby.
		Game.Current.References.CommunityEvent.CreateLobby(RoomName.text.ToUpper());
	}

	public void JoinRoom()
	{
		Game.Current.References.CommunityEvent.SearchAndJoinLobby(RoomName.text.ToUpper());
	}

	public void Init()
	{
	}

	public void StateChange(EGameState previouseState, EGameState currentState)
	{
	}

	public void StateExit(EGameState previouseState, EGameState currentState)
	{
	}
}
