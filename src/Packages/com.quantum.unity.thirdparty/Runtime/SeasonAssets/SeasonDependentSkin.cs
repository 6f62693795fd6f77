/*
 * When the object wakes, puts the Spine skeleton on the skin of the first SkinSettings entry whose
 * season flags overlap SeasonSettings.CurrentSeason. If no entry matches, or no SkeletonAnimation
 * is found, the skin is left unchanged, and later season changes are not applied.
 */
using Quantum.Retimed;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(SkeletonAnimation))]
public class SeasonDependentSkin : MonoBehaviour 
{
	[System.Serializable]
	public class SeasonSkin
	{
		public Season Season;
		public string SkinName;
	}
	public SeasonSkin[] SkinSettings;
	void Awake()
	{
		SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
		// Seasons are tested as bit flags, so one entry can cover several seasons, and the
		// earliest matching entry wins.
		int index = ArrayUtil.IndexOf(SkinSettings, s => (s.Season & SeasonSettings.CurrentSeason) != 0);
		if (index != -1 && skeletonAnimation != null)
		{
			skeletonAnimation.Skeleton.SetSkin(SkinSettings[index].SkinName);
		}
	}
}
