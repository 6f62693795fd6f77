/*
 * A button showing one Steam lobby member's name and avatar, along with icons for being in game
 * and owning the lobby. Clicking removes that player from the community event's selection if Init
 * marked it selected, and adds the player otherwise.
 */
using Newtonsoft.Json;
using Quantum;
using Quantum.Retimed.Prototypes;
using Steamworks;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class PlayerSelectionButton : UIButton
{
    public Text Name;
    public RawImage Icon;
    public GameObject IngameIcon;
    public GameObject OwnerIcon;
    public GameObject EmptyRoot;

    public AvatarSize AvatarSize;

    /// <summary>
    /// Starts as CSteamID.NotInitYetGS, so the first Init with any other id fills in the name and
    /// avatar.
    /// </summary>
    private CSteamID PlayerID = CSteamID.NotInitYetGS;
    private Texture2D _avatarTexture;
    private bool IsSelected;

    public void Init(CSteamID lobbyID, CSteamID playerID, bool isSelected = false)
    {
        IsSelected = isSelected;
        // The name, avatar and visibility refresh only when the player id changes. The selected
        // flag and icons refresh on every call.
        if (PlayerID != playerID)
        {
            PlayerID = playerID;
            if (playerID.IsValid())
            {
                Name.text = SteamFriends.GetFriendPersonaName(playerID);
                Icon.texture = SteamWrapper.GetPlayerAvatarImage(ref _avatarTexture, playerID, AvatarSize);
                gameObject.SetActive(true);

                if (EmptyRoot != null)
                {
                    EmptyRoot.SetActive(false);
                }
            }
            else
            {
                // An invalid id hides the button and shows EmptyRoot, if one is assigned.
                gameObject.SetActive(false);
                if (EmptyRoot != null)
                {
                    EmptyRoot.SetActive(true);
                }
            }
        }

        if (playerID.IsValid())
        {
            IngameIcon.SetActive(CommunityEvent.IsPlayerIngame(lobbyID, playerID));
            OwnerIcon.SetActive(CommunityEvent.LobbyOwner(lobbyID, playerID));
            
            // If an earlier request returned no texture, the avatar is requested again on later
            // Init calls.
            if (Icon.texture == null)
            {
                Icon.texture = SteamWrapper.GetPlayerAvatarImage(ref _avatarTexture, playerID, AvatarSize);
            }
        }
    }

    public override void OnClick(UIInput input)
    {
        base.OnClick(input);
        
        var communityEvent = Game.Current.References.CommunityEvent;
        // The click toggles the selection using the flag from the last Init, not the community
        // event's current list.
        if (IsSelected)
        {
            communityEvent.RemoveSelectedPlayer(PlayerID);
        }
        else
        {
            communityEvent.AddSelectPlayer(PlayerID);
        }
    }
}
