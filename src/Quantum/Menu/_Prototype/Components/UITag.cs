/*
 * Has no members, so adding it only marks a GameObject with a findable component type.
 */
using UnityEngine;

public class UITag : MonoBehaviour
{
}
