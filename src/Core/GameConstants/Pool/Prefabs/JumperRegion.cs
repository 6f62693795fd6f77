/*
 * Fieldless component that can serve as the component type T of PrefabPool.
 */
using UnityEngine;

public class JumperRegion : MonoBehaviour
{
}
