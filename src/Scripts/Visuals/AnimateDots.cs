/*
 * Drives the alpha of the last three characters of a TextMeshPro text from three public fields and
 * reapplies them every frame. When the component is disabled, the three characters are restored to
 * fully opaque.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class AnimateDots : MonoBehaviour 
{
    public float Alpha0 = 0;
    public float Alpha1 = 0f;
    public float Alpha2 = 0f;

    private TextMeshProUGUI textMesh;

    private void Awake()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
        // Fills textInfo before the first Update reads characterCount and vertex data.
        textMesh.ForceMeshUpdate();
    }

    private void Update () 
    {
        UpdateAlphas(textMesh, Alpha0, Alpha1, Alpha2);
    }

    private void OnDisable()
    {
        UpdateAlphas(textMesh, 1, 1, 1);
    }

    /// <summary>
    /// With fewer than three characters, the negative indices are skipped by TrySetAlpha.
    /// </summary>
    private static void UpdateAlphas(TextMeshProUGUI textMesh, float alpha0, float alpha1, float alpha2)
    {
        var characters = textMesh.textInfo.characterCount;
        TrySetAlpha(textMesh, characters - 3, alpha0);
        TrySetAlpha(textMesh, characters - 2, alpha1);
        TrySetAlpha(textMesh, characters - 1, alpha2);

        // Pushes the edited vertex colors to the mesh.
        textMesh.UpdateVertexData();
    }

    private static void TrySetAlpha(TextMeshProUGUI textMesh, int index, float alpha)
    {
        if(index >= 0 && index < textMesh.textInfo.characterCount && index < textMesh.textInfo.characterInfo.Length)
        {
            var meshID = textMesh.textInfo.characterInfo[index].materialReferenceIndex;
            var newVertexColors = textMesh.textInfo.meshInfo[meshID].colors32;
            var vertexIndex = textMesh.textInfo.characterInfo[index].vertexIndex;
            // Alpha 0 to 1 maps to a byte; 0.5 becomes 127.
            byte _alpha = (byte)(alpha * 255);
            // Invisible characters such as spaces have no quad to recolor.
            if (textMesh.textInfo.characterInfo[index].isVisible)
            {
                newVertexColors[vertexIndex].a = _alpha;
                newVertexColors[vertexIndex + 1].a = _alpha;
                newVertexColors[vertexIndex + 2].a = _alpha;
                newVertexColors[vertexIndex + 3].a = _alpha;
            }
        }
    }
}
