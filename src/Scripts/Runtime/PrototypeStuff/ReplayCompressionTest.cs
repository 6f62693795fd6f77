/*
 * Empty component that adds no fields or behaviour.
 */
using UnityEngine;

public class ReplayCompressionTest : MonoBehaviour
{
}
