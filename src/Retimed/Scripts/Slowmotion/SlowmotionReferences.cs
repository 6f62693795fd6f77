/*
 * Holds scene references to a circle object and two slow-motion audio sources.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace DepricatedRetimed.References {
    public class SlowmotionReferences : MonoBehaviour
    {
        public GameObject Circle;
        public AudioSource SlomotionStart;
        public AudioSource SlomotionLoop;
    }
}
