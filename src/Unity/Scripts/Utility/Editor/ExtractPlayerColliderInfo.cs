/*
 * In play mode, a coroutine creates each character skin prefab, reads its hitbox polygons and
 * Spine skeleton, and writes fixed-point collider, bone and per-frame animation data into the
 * matching CharacterSkinSettings entry of GameSettings. BackeAsync checks for play mode and then
 * starts ExecuteBackeAsync. For each skin, the hitbox colliders and their mirrored copies are
 * built once. Then every subskin is applied in turn, and each configured animation is sampled
 * every 0.1 seconds, waiting frames so the utility bone transforms follow the new pose before they
 * are read. Only the first subskin records bone transforms and creates the frames; every subskin
 * adds its own rotated death boxes to those frames.
 */
using Photon.Deterministic;
using Quantum.Retimed;
using Quantum.Retimed.Assets;
using Spine;
using Spine.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

/// <summary>
/// Converts the collider's world-space axis-aligned bounds (center and extents) into Quantum's
/// fixed-point FPBounds2D.
/// </summary>
public static class FPBounds2DExtensions
{
    public static Quantum.FPBounds2D ToBounds2D(this Collider2D collider)
    {
        var bounds = collider.bounds;
        return new Quantum.FPBounds2D { Center = bounds.center.ToFPVector2(), Extents = bounds.extents.ToFPVector2() };
    }
}
public class ExtractPlayerColliderInfo : MonoBehaviour {
    public GameSettingsScriptableObject GameSettings;

    public AssetsReferences Assets;

    /// <summary>
    /// The baking depends on coroutines and rendered frames, so outside play mode it only logs a
    /// warning.
    /// </summary>
    public void BackeAsync() {
        if (!Application.isPlaying) {
            Debug.LogWarning("Go into playmode");
            return;
        }
        
        StartCoroutine(ExecuteBackeAsync());
    }

    public IEnumerator ExecuteBackeAsync() {
        // The lookup tables are loaded before any of the fixed-point conversions and normal
        // calculations below.
        FPMathUtils.LoadLookupTables();
        var skins = Assets.CharacterSkins;
        for (int i = 0; i < skins.Length; i++) {
            
            // The scale comes from the prefab rather than the instance and is used below to scale
            // the hitbox points.
            var loadedData = new
            {
                character = Instantiate(skins[i].CharacterPrefab, Vector3.zero, Quaternion.identity),
                scale = ((Vector2) Assets.CharacterSkins[i].CharacterPrefab.transform.localScale).ToFPVector2()
            };
            SkeletonAnimation animationController = loadedData.character.SkeletonAnimation;
            SkeletonData skeletonData = animationController.skeletonDataAsset.GetSkeletonData(false);
            var skeleton = animationController.Skeleton;
            var sub = loadedData.character.GetComponent<SkeletonUtility>();
            var subskins = skins[i].Subskins;

            yield return null; // wait a frame after skeleton animation changed;
            
            // Override-mode utility bones are dropped, and the rest are ordered by skeleton bone
            // index before sampling.
            sub.utilityBones.RemoveAll(b => b.mode == SkeletonUtilityBone.Mode.Override);
            sub.utilityBones.Sort((a, b) => a.bone.Data.Index.CompareTo(b.bone.Data.Index));
            var bonesCount = skeleton.Bones.Count;
            var animations = skins[i].AnimationSettings.Animations;
            // Holds one entry per configured animation. Entries are created only while the first
            // subskin is processed; later subskins write into the same entries.
            var animationData = new CharacterAnimationSettings.AnimationData[animations.Count];

            // Relies on CharacterSkinSettings[i] matching CharacterSkins[i], and changes that
            // setting's Value in place.
            var characterSetting = GameSettings.CharacterSkinSettings[i].Value;
            characterSetting.Colliders = new Quantum.PolygonCollider[loadedData.character.HitBoxes.Length];
            characterSetting.FlippedColliders = new Quantum.PolygonCollider[loadedData.character.HitBoxes.Length];

            for (int j = 0; j < loadedData.character.HitBoxes.Length; j++) {
                var points = loadedData.character.HitBoxes[j].points;
                // Concave points are removed first, then each point is scaled by the prefab scale.
                Physics2DUtil.EliminateConcavePoints(ref points);
                var vert = points.Select(p => FPVector2.Scale(p.ToFPVector2(), loadedData.scale)).ToArray();
                // Mirrors across the Y axis by negating X, so (0.5, 1) becomes (-0.5, 1). Normals
                // are then computed from the mirrored vertices.
                var flippedVert = vert.Select(v => new FPVector2(-v.X, v.Y)).ToArray();

                // For a skin named Knight and a hitbox named Head, the Guid becomes
                // "KnightCollider_Head".
                characterSetting.Colliders[j] = new Quantum.PolygonCollider {
                    Guid = skins[i].Name + "Collider_" + loadedData.character.HitBoxes[j].name,
                    Vertices = vert,

                    Normals = FPVector2.CalculatePolygonNormals(vert)
                };
                characterSetting.FlippedColliders[j] = new Quantum.PolygonCollider {
                    Guid = skins[i].Name + "FlippedCollider_" + loadedData.character.HitBoxes[j].name,
                    Vertices = flippedVert,

                    Normals = FPVector2.CalculatePolygonNormals(flippedVert)
                };
            }

            // For each hitbox, the index of its skeleton bone, found with GetBoneID.
            characterSetting.HitboxBones =
                loadedData.character.HitBoxes.Select(h => GetBoneID(h, skeleton)).ToArray();

            characterSetting.ArmRootBone = GetBoneID(loadedData.character.ArmRoot, skeleton);

            for (int j = 0; j < subskins.Length; j++) {
                // Only subskin 0 creates the animation entries and frames. Later subskins only
                // fill their death-collider slot in frames that already exist, so subskin 0 must
                // be processed first.
                bool generateAnimationSettigs = j == 0;
                string subSkinName = $"{skins[i].SkinPrefix}_{subskins[j].SkinPostfix}";

                SpineUtil.SetSkin(animationController, subSkinName );
                
                for (int k = 0; k < animations.Count; k++)
                {
                    // An animation that is missing from the skeleton data is skipped with a
                    // warning, so nothing is written at its index for any subskin.
                    var animation = skeletonData.Animations.Find(a => a.Name == animations[k].Name);
                    if (animation == null)
                    {
                        Debug.LogWarning($"animation {skins[i].Name}:{animations[k].Name} not found i={i} j={k}");
                        continue;
                    }
                    // The frame count is the duration divided by 0.1 s, rounded up, with a minimum
                    // of 1. A 0.35 s animation gives 4 frames, sampled at 0, 0.1, 0.2 and 0.3.
                    var frames = Mathf.Max(1, Mathf.CeilToInt(animation.Duration / 0.1f));

                    if(generateAnimationSettigs)
                    {
                        animationData[k] = new CharacterAnimationSettings.AnimationData
                        {
                            Name = animation.Name,
                            Duration = FPMathUtils.ToFP(animation.Duration),
                            Loop = animations[k].Loop,
                            Speed = FPMathUtils.ToFP(animations[k].Speed),
                            Offset = FPMathUtils.ToFP(animations[k].Offset),
                            Frames = new CharacterAnimationSettings.AnimationFrame[frames]
                        };
                    }

                    for (int t = 0; t < frames; t++)
                    {
                        // Clamping keeps the sample time within 0 and the animation's duration.
                        SpineUtil.PoseSkeleton(skeletonRenderer: animationController.skeleton,
                            animationName: animations[k].Name,
                            time: Mathf.Clamp(t * 0.1f, 0f, animation.Duration),
                            loop: true);

                        // Two frames and then the end of a frame are awaited so the utility bone
                        // transforms show the new pose before they are read.
                        yield return null;
                        yield return null;
                        yield return new WaitForEndOfFrame();

                        if (generateAnimationSettigs)
                        {
                            // The array is indexed by skeleton bone index, so a bone with no
                            // remaining utility bone keeps the default offset.
                            var bones = new Quantum.Transform2DOffset[bonesCount];
                            for (int u = 0; u < sub.utilityBones.Count; u++)
                            {
                               
                                var bone = sub.utilityBones[u].transform;
                                var idx = sub.utilityBones[u].bone.Data.Index;
                                
                                bones[idx] = new Quantum.Transform2DOffset
                                {
                                    Position = bone.position.ToFPVector2(),
                                    Rotation = (bone.eulerAngles.z * Mathf.Deg2Rad).ToFP()
                                };
                            }

                            // SubskinDeathColliders has one slot per subskin, and each later
                            // subskin fills its own slot j.
                            animationData[k].Frames[t] = new CharacterAnimationSettings.AnimationFrame { Bones = bones, SubskinDeathColliders = new CharacterAnimationSettings.DeathColliders[subskins.Length]};
                        }


                        // Holds one box per part. A part whose mesh has no vertices is skipped and
                        // keeps its default box.
                        var rotatedDeathBoxes = new CharacterAnimationSettings.RotatedBox2D[loadedData.character.Parts.Length];
                        for (int u = 0; u < loadedData.character.Parts.Length; u++)
                        {
                            var mesh = loadedData.character.Parts[u].mesh;
                            if (mesh.vertexCount <= 0) continue;
                            // The mesh vertices are scaled by the instance scale, reduced to a
                            // convex hull, and then enclosed in the smallest rectangle that fits.
                            var vertices = mesh.vertices.Select(v => Vector2.Scale(v, loadedData.character.transform.localScale)).ToArray();
                            var hull = Physics2DUtil.GetConvexHull(vertices);
                            var rect = Physics2DUtil.GetSmallestEnclosingRectangle(hull);

                            if (u == 7 && j == 4)
                            {
                                Debug.Log($"rectangle extends: {rect.Extents}");
                            }

                            // If the conversion throws, the rectangle is logged and that part's
                            // box keeps its default value.
                            try
                            {
                                rotatedDeathBoxes[u] = new CharacterAnimationSettings.RotatedBox2D {
                                    Extends = rect.Extents.ToFPVector2(),
                                    Position = rect.Center.ToFPVector2(),
                                    Rotation = rect.Angle.ToFP()
                                };

                            }
                            catch
                            {
                             
                                Debug.LogError($"rectangle extends: {rect.Extents} center: {rect.Center} rotation:{rect.Angle}");
                            }
                            
                        }      
                        // Writes subskin j's boxes into frame t, which must already have been
                        // created during the subskin 0 pass.
                        animationData[k].Frames[t].SubskinDeathColliders[j].Collider = rotatedDeathBoxes;
                        
                        
                    }
                }
            }
            // Assigned after all subskins have added their death colliders.
            characterSetting.AnimationSettings.Animations = animationData;


            // The instance is destroyed and one frame is awaited before the next skin is loaded.
            Destroy(loadedData.character.gameObject);
            yield return null;
        }
        Debug.Log("Finished");
    }
    /// <summary>
    /// Reads the bone name from the SkeletonUtilityBone on the component and looks up that name's
    /// index in the skeleton.
    /// </summary>
    public static int GetBoneID(Component component, Skeleton skeleton) {
        var name = component.GetComponent<SkeletonUtilityBone>().boneName;
        return skeleton.FindBoneIndex(name);
    }

    /// <summary>
    /// Averages every step-th value, starting at offset. For {1,2,3,4} with offset 1 and step 2, it
    /// averages 2 and 4 to give 3. If offset is at least the length, count stays 0 and the float
    /// division returns NaN.
    /// </summary>
    public float GetAverageValue(float[] values, int offset, int step) {
        float result = 0;
        int count = 0;
        for (int i = offset; i < values.Length; i = i + step) {
            result = result + values[i];
            count = count + 1;
        }

        result = result / count;

        return result;
    }
}
