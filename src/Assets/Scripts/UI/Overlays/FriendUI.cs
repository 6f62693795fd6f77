using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI that displays each friend in the friendlist.
/// </summary>
/// <seealso cref="UnityEngine.MonoBehaviour" />
public class FriendUI : MonoBehaviour {
  /// <summary>
  /// Holds only inspector-assigned references for one friend entry; it has no behaviour of its own.
  /// </summary>
  public RawImage Icon;
  public Text Name;
  public UIButton Button;
  public GameObject Master;
  public GameObject JoinPrompt;
  public GameObject InvitePrompt;
  public GameObject DeleteIcon;
  public GameObject NameRoot;
}
