/*
 * Holds the MultiText entries offered for quick chat selection.
 */
using UnityEngine;

public class QuickChatSelection : MonoBehaviour
{
    public MultiText[] QuickChats;
}
