/*
 * On each enable, points the SoftMask at the shared static MaskTarget, so the target set at that
 * moment is the one used.
 */
using SoftMasking.Extensions;
using UnityEngine;

[RequireComponent(typeof(SoftMasking.SoftMask))]
public class BackgroundMask : MonoBehaviour
{

	public static RectTransform MaskTarget;

	private SoftMasking.SoftMask _mask;

    void OnEnable()
    {
		Debug.Log("Set mask on " + gameObject.name);
		if (_mask == null)
		{
			_mask = GetComponent<SoftMasking.SoftMask>();
		}
		
        _mask.separateMask = MaskTarget;
    }
}
