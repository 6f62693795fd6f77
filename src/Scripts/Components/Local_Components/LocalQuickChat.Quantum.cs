/*
 * Local quick-chat state for player entities. It holds the UI root, texts, activation time,
 * confirmation flags and the applied category.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;

[LocalComponent(EntityTypes.Player)]
public class LocalQuickChat
{
    public Transform Root;

    public MultiText[] QuickChats;
    public float ActivationTime;
    public bool ActionConfirmed;

    public bool ConfirmButtonPressed;

    public int AppliedCategory;

    public bool IsActive
    {
        get
        {
            // Active for 3 seconds of unscaled time unless confirmed; if activated at 10.0, it is
            // active until just before 13.0.
            return ActivationTime + 3f > UnityEngine.Time.unscaledTime && !ActionConfirmed;
        }
    }

    public void Reset()
    {
        // float.MinValue keeps IsActive false after a reset.
        ActivationTime = float.MinValue;
        AppliedCategory = -1;
        ActionConfirmed = false;
    }
}
