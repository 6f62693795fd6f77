/*
 * Empty abstract MonoBehaviour base that derived components inherit from.
 */
using UnityEngine;

namespace DepricatedRetimed {
    public abstract class PrototypeBehaviour : MonoBehaviour {
    }
}
