/*
 * Spine helpers that pose a bare Skeleton from one or two blended animations, or drive track 0 of
 * a SkeletonAnimation. EnsureAnimation starts the named animation unless it is already playing,
 * and the time setters freeze the entry at the chosen time.
 */
using Spine;
using Spine.Unity;

public static class SpineUtil
{
	public static float GetAnimationDuration(SkeletonAnimation animation, string animationName)
	{
		Animation found = animation.Skeleton.Data.FindAnimation(animationName);
		// Unknown names give 0 instead of throwing.
		return found != null ? found.Duration : 0f;
	}

	public static void SetSkin(SkeletonAnimation animation, string skinName)
	{
		animation.Skeleton.SetSkin(skinName);
		animation.Skeleton.SetSlotsToSetupPose();
	}

	public static void PoseSkeleton(Skeleton skeletonRenderer, string animationName, float time, bool loop)
	{
		skeletonRenderer.SetToSetupPose();
		Apply(skeletonRenderer, animationName, time, loop, 1f);
		skeletonRenderer.UpdateWorldTransform();
	}

	public static void PoseSkeleton(Skeleton skeleton, string fromAnimation, float fromTime, bool fromLoop, float mix, string toAnimation, float toTime, bool toLoop)
	{
		skeleton.SetToSetupPose();
		Apply(skeleton, fromAnimation, fromTime, fromLoop, 1f);
		// The second animation is blended over the first with weight mix; a mix of 0 skips it,
		// leaving only the first pose.
		Apply(skeleton, toAnimation, toTime, toLoop, mix);
		skeleton.UpdateWorldTransform();
	}

	static void Apply(Skeleton skeleton, string animationName, float time, bool loop, float alpha)
	{
		Animation animation = skeleton.Data.FindAnimation(animationName);
		if (animation != null && alpha > 0f)
			animation.Apply(skeleton, time, time, loop, null, alpha, MixBlend.Replace, MixDirection.In);
	}

	public static TrackEntry EnsureAnimation(this SkeletonAnimation animation, string animationName, bool loop)
	{
		TrackEntry current = animation.AnimationState.GetCurrent(0);
		// A name match returns the running entry untouched, so its time is not restarted; an empty
		// track or a different name starts the animation afresh.
		if (current != null && current.Animation != null && current.Animation.Name == animationName)
			return current;
		return animation.AnimationState.SetAnimation(0, animationName, loop);
	}

	public static void EnsureAnimationAndSetSpeed(this SkeletonAnimation animation, string animationName, float speed, bool loop)
	{
		animation.EnsureAnimation(animationName, loop).TimeScale = speed;
	}

	public static void EnsureAnimationAndSetPlaybackTime(this SkeletonAnimation animation, string animationName, float time, bool loop)
	{
		SetPlaybackTime(animation, animation.EnsureAnimation(animationName, loop), time);
	}

	public static void EnsureAnimationAndSetPlaybackTime(SkeletonAnimation animation, AnimationData data, float time, bool timeInSeconds)
	{
		TrackEntry entry = animation.EnsureAnimation(data.Name, data.Loop);
		// In seconds mode, time is scaled by Speed and then shifted by Offset, so 2 s at speed 1.5
		// with offset 0.25 gives 3.25; otherwise time is a 0–1 fraction of the duration.
		SetPlaybackTime(animation, entry, timeInSeconds ? time * data.Speed + data.Offset : time * entry.Animation.Duration);
	}

	public static void SetNewAnimation(SkeletonAnimation animation, AnimationData data)
	{
		TrackEntry entry = animation.AnimationState.SetAnimation(0, data.Name, data.Loop);
		entry.TimeScale = data.Speed;
		entry.TrackTime = data.Offset;
	}

	public static void SetPlabackTime(SkeletonAnimation animation, float normalizedTime)
	{
		TrackEntry entry = animation.AnimationState.GetCurrent(0);
		if (entry != null)
			SetPlaybackTime(animation, entry, normalizedTime * entry.Animation.Duration);
	}

	static void SetPlaybackTime(SkeletonAnimation animation, TrackEntry entry, float time)
	{
		// TimeScale 0 holds the entry at TrackTime, and Update(0) applies it at once; the entry
		// stays frozen until TimeScale is set again.
		entry.TimeScale = 0f;
		entry.TrackTime = time;
		animation.Update(0f);
	}
}
