using UnityEngine;
using DG.Tweening;

public class moveBlendshape : MonoBehaviour
{
    public float duration;

    // Start is called before the first frame update
    void Start()
    {
        SkinnedMeshRenderer skinnedRenderer = this.GetComponent<SkinnedMeshRenderer>();

        // Tweens blend shape 0 between 0 and 100 forever (-1 loops, yoyo). Duration covers one
        // direction only.
        DOTween.To(x => skinnedRenderer.SetBlendShapeWeight(0, x), 0, 100, duration).SetLoops(-1, LoopType.Yoyo);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
