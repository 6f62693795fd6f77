// Stand-in for Soft Mask for uGUI (SoftMasking): the SoftMask component holds its settings; no rendering.
using UnityEngine;

namespace SoftMasking
{
	public class SoftMask : MonoBehaviour
	{
		public RectTransform separateMask;
	}
}

namespace SoftMasking.Extensions { }
