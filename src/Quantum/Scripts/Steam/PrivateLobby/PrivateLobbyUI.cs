/*
 * Draws the private lobby's player slots from PrivateLobby.Players and turns slot clicks into join
 * or remove requests. While enabled it redraws whenever PrivateLobbyCallback reports a data
 * change, and it redraws once on enable so the slots are current immediately.
 */
using Steam;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TalraDor.Linq;
using static UISettings;
using TalraDor.Localization;
using PlayerHandling;

public class PrivateLobbyUI : MonoBehaviour
{
	public Sprite ControllerIcon;
	public Sprite KeyboardIcon;
	public Texture2D[] PlaceHolderImages;

	public FriendUI[] PlayerUIs;

	private void Awake()
	{
		for(int i = 0; i < PlayerUIs.Length; i++)
		{
			// Copies the loop index so each listener keeps its own slot number instead of sharing
			// the final value.
			var closureIndex = i;
			PlayerUIs[i].Button.OnButtonClick.AddListener(() => OnButtonPress(closureIndex));
		}
	}

    private void OnEnable()
	{
        PrivateLobbyCallback.OnDataChanged += UpdateUI;
		UpdateUI();
    }

    private void OnDisable()
    {
        PrivateLobbyCallback.OnDataChanged -= UpdateUI;
    }

    /// <summary>
    /// Clicking a filled slot lets the owner remove appendix or remote players, never the primary
    /// local one; clicking an empty slot joins the last-used device.
    /// </summary>
    public void OnButtonPress(int index)
	{
		PrivateLobby privateLobby = Game.Current.References.PrivateLobby;
        var players = privateLobby.Players;

        if (index < players.Count)
        {
            var player = players[index];
            if (privateLobby.LobbyOwner() && (player.IsAppendix || !player.IsLocal))
            {
                privateLobby.RemovePlayer(index);
            }
        }
		else
		{
			privateLobby.JoinLocalPlayer(Game.Current.UIInput.LastPlayerDeviceID, false);
        }
	}
	
	public void UpdateUI()
	{
		PrivateLobby privateLobby = Game.Current.References.PrivateLobby;
		var players = privateLobby.Players;
		var remotePlayers = privateLobby.RemotePlayerCount();
		bool isLobbyowner = privateLobby.LobbyOwner();
		bool canAddmorePlayers = true;

		for(int i = 0; i < PlayerUIs.Length; i++)
		{
			var playerUI = PlayerUIs[i];

			bool displayPlayer = i < players.Count;
            // Only the first empty slot is a join slot, and only for the owner; e.g. with two
            // players, slot 2 shows the join prompt and slot 3 stays inactive.
            bool room = i == players.Count && isLobbyowner;
			playerUI.Button.Inactive = !(displayPlayer || room);
			playerUI.JoinPrompt.SetActive(room);
			// Slot 0 never shows the invite prompt, and slot 3 shows it only when remote players
			// are already present.
			playerUI.InvitePrompt.SetActive(room && canAddmorePlayers && i > 0 && (i < 3 || remotePlayers > 0));
			playerUI.Icon.gameObject.SetActive(displayPlayer);
            playerUI.NameRoot.SetActive(displayPlayer);

            if (displayPlayer)
			{
				var player = players[i];
				playerUI.Name.text = player.Name;
                playerUI.Icon.texture = player.Avatar != null ? player.Avatar : PlaceHolderImages.ElementAtBounded(player.PlaceHolderImageIndex);
				playerUI.Master.SetActive(privateLobby.IsMaster(player));
				playerUI.DeleteIcon.gameObject.SetActive(isLobbyowner && (player.IsAppendix || !player.IsLocal));
			}
			else
			{
				playerUI.DeleteIcon.gameObject.SetActive(false);
                playerUI.Master.SetActive(false);
            }

			playerUI.gameObject.SetActive(i < 3 || canAddmorePlayers);
		}	
	}
}
