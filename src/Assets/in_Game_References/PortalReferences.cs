/*
 * An empty MonoBehaviour that adds no fields or behavior to its object.
 */
using UnityEngine;

public class PortalReferences : MonoBehaviour
{
}
