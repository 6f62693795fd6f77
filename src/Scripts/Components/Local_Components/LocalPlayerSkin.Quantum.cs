/*
 * Local skin data; Reset sets both applied IDs to -1, so they match no non-negative skin ID.
 */
using Photon.Deterministic;
using Quantum;
using Spine.Unity;

[LocalComponent(ComponentTypes.PlayerSkin)]
public class LocalPlayerSkin
{
    public int AppliedSubSkinID;
    public int AppliedColorSkinID;

    public void Reset()
    {
        AppliedSubSkinID = -1;
        AppliedColorSkinID = -1;
    }


}
