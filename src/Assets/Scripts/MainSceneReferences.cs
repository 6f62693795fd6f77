/*
 * Holds the main scene's object references, and its Init adds the callback component and
 * initializes the community event.
 */
using Quantum.Networking;
using UnityEngine;

public class MainSceneReferences : MonoBehaviour
{
	public Camera Camera;
	public Chat Chat;
	public NetworkMessages NetworkMessages;
	public QuantumRoom QuantumRoom;
	public PrivateLobby PrivateLobby;
	public CommunityEvent CommunityEvent;
	public Experience Experience;
	public PlayState Play;
	public ReplayState Replay;
	public CharacterSelection CharacterSelection;

	public void Init()
	{
		// Checked first, so repeated Init calls never add a second PhotonCallbacks component.
		if (GetComponent<PhotonCallbacks>() == null)
		{
			gameObject.AddComponent<PhotonCallbacks>();
		}
		CommunityEvent.Init();
	}
}
