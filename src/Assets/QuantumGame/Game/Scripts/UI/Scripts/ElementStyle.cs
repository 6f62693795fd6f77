/*
 * Component that holds one UIStyle reference on its GameObject.
 */
using UnityEngine;

public class ElementStyle : MonoBehaviour
{
    public UIStyle Style;
}
