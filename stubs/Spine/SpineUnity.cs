// Stand-in for spine-unity: SkeletonDataAsset, SkeletonRenderer/SkeletonAnimation (skeleton + AnimationState driven per frame), SkeletonUtility (its utility bones follow their bones each frame), SkeletonGhost, SkeletonPartsRenderer.
using System.Collections.Generic;
using Photon.Deterministic;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		public float defaultMix;
		[System.NonSerialized] SkeletonData _skeletonData;
		[System.NonSerialized] AnimationStateData _stateData;
		/// <summary>
		/// Builds a blank SkeletonData named after the asset instead of reading a skeleton file, as
		/// spine-unity does.
		/// </summary>
		public SkeletonData GetSkeletonData(bool quiet) => _skeletonData ?? (_skeletonData = new SkeletonData { Name = name });
		public AnimationStateData GetAnimationStateData() => _stateData ?? (_stateData = new AnimationStateData(GetSkeletonData(true)) { DefaultMix = defaultMix });
	}

	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		[System.NonSerialized] public bool valid;
		[System.NonSerialized] public Skeleton skeleton;
		public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

		public virtual void Awake() => Initialize(false);

		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
			valid = true;
		}

		/// <summary>
		/// Empty in this stub, unlike spine-unity, which rebuilds the mesh each frame.
		/// </summary>
		public virtual void LateUpdate() { }
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		[System.NonSerialized] public AnimationState state;
		public bool loop;
		public float timeScale = 1;
		public bool ManualUpdate;
		[SerializeField] string _animationName;
		public AnimationState AnimationState { get { Initialize(false); return state; } }

		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			if (!string.IsNullOrEmpty(_animationName)) { state.SetAnimation(0, _animationName, loop); Update(0); }
		}

		void Update()
		{
			if (!ManualUpdate) Update(Time.deltaTime);
		}

		public void Update(float deltaTime)
		{
			Initialize(false);
			deltaTime *= timeScale;
			skeleton.Update(deltaTime);
			state.Update(deltaTime);
			state.Apply(skeleton);
		}
	}

	public class SkeletonUtility : MonoBehaviour
	{
		public SkeletonRenderer skeletonRenderer;
		public List<SkeletonUtilityBone> utilityBones = new List<SkeletonUtilityBone>();

		void Update()
		{
			if (skeletonRenderer == null) skeletonRenderer = GetComponent<SkeletonRenderer>();
			foreach (var b in utilityBones)
			{
				if (b.bone == null) b.bone = skeletonRenderer.Skeleton.FindBone(b.boneName);
				if (b.bone == null || b.mode != SkeletonUtilityBone.Mode.Follow) continue;
				b.transform.localPosition = new Vector3(b.bone.X, b.bone.Y, 0);
				b.transform.localRotation = Quaternion.Euler(0, 0, b.bone.Rotation);
			}
		}
	}

	public class SkeletonUtilityBone : MonoBehaviour
	{
		public enum Mode { Follow, Override }
		public Mode mode;
		public string boneName;
		[System.NonSerialized] public Bone bone;

		void OnEnable()
		{
			var hierarchy = GetComponentInParent<SkeletonUtility>();
			if (hierarchy != null && !hierarchy.utilityBones.Contains(this)) hierarchy.utilityBones.Add(this);
		}
	}
}

namespace Spine.Unity.Modules
{
	/// <summary>
	/// An empty component here; spine-unity's version renders a part of a skeleton's draw order.
	/// </summary>
	public class SkeletonPartsRenderer : MonoBehaviour { }

	public class SkeletonGhost : MonoBehaviour
	{
		public bool ghostingEnabled = true;
		public Vector2[] GhostPositions = new Vector2[0];
		public float[] GhostAlphas = new float[0];

		public unsafe void UpdateRenderers(int size, FPVector2* positions, FP* spawnTimes, float time, float fadeDuration)
		{
			if (GhostPositions.Length != size) { GhostPositions = new Vector2[size]; GhostAlphas = new float[size]; }
			for (int i = 0; i < size; i++)
			{
				GhostPositions[i] = new Vector2(positions[i].X.AsFloat, positions[i].Y.AsFloat);
				float age = time - spawnTimes[i].AsFloat;
				GhostAlphas[i] = !ghostingEnabled || fadeDuration <= 0 || age < 0 ? 0 : Mathf.Clamp01(1 - age / fadeDuration);
			}
		}
	}
}
