/*
 * Component holding the portal references that make up one teleporter.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    public PortalReferences[] Portals;
}
