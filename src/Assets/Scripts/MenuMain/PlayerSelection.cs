/*
 * Per-room selection data, indexed like the selection rooms and rewritten as connections and
 * changes arrive.
 */
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;

public class PlayerSelectionInfo
{
    public CharacterSelectionState State;
    public bool IsLocal;
    public int PlayerID;
    public bool IsSendindCharacterSelectedCommand;
    public ButtonType DownButton;
    public PlayerStartSetting Setting;
}
