// Stand-in for spine-csharp (Spine runtime): skeleton data, skeletons, skins, bones, animations and AnimationState track entries in memory; blank data, unknown animations last 1 second.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class ExposedList<T> : List<T> { }

	public class BoneData
	{
		public int Index;
		public string Name;
		public float X, Y, Rotation, ScaleX = 1, ScaleY = 1;
	}

	public class Bone
	{
		public BoneData Data { get; }
		public Skeleton Skeleton { get; }
		public float X, Y, Rotation, ScaleX, ScaleY;
		public Bone(BoneData data, Skeleton skeleton) { Data = data; Skeleton = skeleton; SetToSetupPose(); }
		public void SetToSetupPose() { X = Data.X; Y = Data.Y; Rotation = Data.Rotation; ScaleX = Data.ScaleX; ScaleY = Data.ScaleY; }
		public override string ToString() => Data.Name;
	}

	public class Skin
	{
		public string Name { get; }
		public Skin(string name) { Name = name ?? throw new ArgumentNullException(nameof(name)); }
		public override string ToString() => Name;
	}

	public class Event { }

	public enum MixBlend { Setup, First, Replace, Add }
	public enum MixDirection { In, Out }

	public class Animation
	{
		public const float UnknownDuration = 1f;
		public string Name { get; }
		public float Duration { get; set; }
		public Animation(string name, float duration) { Name = name ?? throw new ArgumentNullException(nameof(name)); Duration = duration; }
		/// <summary>
		/// Only records the animation and time on the skeleton; unlike the Spine runtime it applies
		/// no timelines, so bones, slots and events are untouched and alpha, blend and direction
		/// are ignored.
		/// </summary>
		public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events, float alpha, MixBlend blend, MixDirection direction)
		{
			if (loop && Duration != 0) time %= Duration;
			skeleton.AppliedAnimation = this;
			skeleton.AppliedTime = Math.Min(time, Duration);
		}
		public override string ToString() => Name;
	}

	public class SkeletonData
	{
		public string Name;
		public ExposedList<BoneData> Bones { get; } = new ExposedList<BoneData>();
		public ExposedList<Skin> Skins { get; } = new ExposedList<Skin>();
		public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
		public Skin DefaultSkin { get; set; }
		/// <summary>
		/// The Spine runtime leaves a new SkeletonData with no bones or skins; this stub adds a
		/// root bone and a default skin.
		/// </summary>
		public SkeletonData() { Bones.Add(new BoneData { Name = "root" }); DefaultSkin = new Skin("default"); Skins.Add(DefaultSkin); }
		public Skin FindSkin(string skinName)
		{
			if (skinName == null) throw new ArgumentNullException(nameof(skinName));
			var skin = Skins.Find(s => s.Name == skinName);
			// A missing skin is created and added here, unlike the Spine runtime, which returns
			// null.
			if (skin == null) Skins.Add(skin = new Skin(skinName));
			return skin;
		}
		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException(nameof(animationName));
			var animation = Animations.Find(a => a.Name == animationName);
			// A missing animation is created with a 1 second duration, unlike the Spine runtime,
			// which returns null, so SetAnimation by name never throws for an unknown name here.
			if (animation == null) Animations.Add(animation = new Animation(animationName, Animation.UnknownDuration));
			return animation;
		}
	}

	public class Skeleton
	{
		public SkeletonData Data { get; }
		public ExposedList<Bone> Bones { get; } = new ExposedList<Bone>();
		public Skin Skin { get; set; }
		public float Time { get; set; }
		public bool FlipX { get; set; }
		public Animation AppliedAnimation { get; internal set; }
		public float AppliedTime { get; internal set; }

		public Skeleton(SkeletonData data)
		{
			Data = data ?? throw new ArgumentNullException(nameof(data));
			foreach (var bd in data.Bones) Bones.Add(new Bone(bd, this));
		}
		public void SetSkin(string skinName) => SetSkin(Data.FindSkin(skinName));
		public void SetSkin(Skin newSkin) => Skin = newSkin;
		public Bone FindBone(string boneName) => Bones.Find(b => b.Data.Name == boneName);
		public int FindBoneIndex(string boneName) => Bones.FindIndex(b => b.Data.Name == boneName);
		public void SetToSetupPose() { SetBonesToSetupPose(); SetSlotsToSetupPose(); }
		public void SetBonesToSetupPose() { foreach (var b in Bones) b.SetToSetupPose(); }
		public void SetSlotsToSetupPose() { AppliedAnimation = null; AppliedTime = 0; }
		/// <summary>
		/// Empty in this stub, unlike the Spine runtime, which computes each bone's world
		/// transform.
		/// </summary>
		public void UpdateWorldTransform() { }
		public void Update(float delta) => Time += delta;
	}

	public class AnimationStateData
	{
		public SkeletonData SkeletonData { get; }
		public float DefaultMix { get; set; }
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
		/// <summary>
		/// The from and to arguments are ignored; every pair gets DefaultMix, unlike the Spine
		/// runtime, which looks up per-pair mix times first.
		/// </summary>
		public float GetMix(Animation from, Animation to) => DefaultMix;
	}

	public class TrackEntry
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public Animation animation;
		public TrackEntry next, mixingFrom;
		public int trackIndex;
		public bool loop;
		public float delay, trackTime, trackLast = -1, nextTrackLast = -1, trackEnd = float.MaxValue, timeScale = 1;
		public float animationStart, animationEnd, animationLast = -1, nextAnimationLast = -1;
		public float alpha = 1, mixTime, mixDuration, totalAlpha;
		public event TrackEntryDelegate Start, End, Complete;

		public Animation Animation => animation;
		public float TrackTime { get => trackTime; set => trackTime = value; }
		public float TimeScale { get => timeScale; set => timeScale = value; }
		public TrackEntry MixingFrom => mixingFrom;
		public float AnimationTime
		{
			get
			{
				if (!loop) return Math.Min(trackTime + animationStart, animationEnd);
				float duration = animationEnd - animationStart;
				return duration == 0 ? animationStart : trackTime % duration + animationStart;
			}
		}
		internal void OnStart() => Start?.Invoke(this);
		internal void OnEnd() => End?.Invoke(this);
		internal void OnComplete() => Complete?.Invoke(this);
		public override string ToString() => animation == null ? "<none>" : animation.Name;
	}

	public class AnimationState
	{
		public AnimationStateData Data { get; }
		public ExposedList<TrackEntry> Tracks { get; } = new ExposedList<TrackEntry>();
		public float TimeScale { get; set; } = 1;
		public AnimationState(AnimationStateData data) { Data = data ?? throw new ArgumentNullException(nameof(data)); }

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < Tracks.Count ? Tracks[trackIndex] : null;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => SetAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop);
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			var current = GetCurrent(trackIndex);
			if (current != null) current.next = null;
			var entry = NewEntry(trackIndex, animation, loop, current);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < Tracks.Count; i++)
			{
				var current = Tracks[i];
				if (current == null) continue;
				current.animationLast = current.nextAnimationLast;
				current.trackLast = current.nextTrackLast;
				float currentDelta = delta * current.timeScale;
				if (current.delay > 0)
				{
					current.delay -= currentDelta;
					if (current.delay > 0) continue;
					currentDelta = -current.delay;
					current.delay = 0;
				}
				var next = current.next;
				if (next != null)
				{
					float nextTime = current.trackLast - next.delay;
					if (nextTime >= 0)
					{
						next.delay = 0;
						next.trackTime = current.timeScale == 0 ? 0 : (nextTime / current.timeScale + delta) * next.timeScale;
						current.trackTime += currentDelta;
						current.next = null;
						SetCurrent(i, next);
						continue;
					}
				}
				else if (current.trackLast >= current.trackEnd && current.mixingFrom == null)
				{
					Tracks[i] = null;
					Ended(current);
					continue;
				}
				var from = current.mixingFrom;
				if (from != null)
				{
					current.mixTime += delta;
					from.trackTime += delta * from.timeScale;
					if (current.mixTime >= current.mixDuration) { current.mixingFrom = null; Ended(from); }
				}
				current.trackTime += currentDelta;
			}
		}

		public bool Apply(Skeleton skeleton)
		{
			bool applied = false;
			foreach (var current in Tracks)
			{
				if (current == null || current.delay > 0) continue;
				applied = true;
				float mix = current.mixingFrom == null || current.mixDuration <= 0 ? 1 : Math.Min(1, current.mixTime / current.mixDuration);
				if (current.mixingFrom != null) current.mixingFrom.totalAlpha = current.mixingFrom.alpha * (1 - mix);
				current.totalAlpha = current.alpha * mix;
				float animationTime = current.AnimationTime;
				current.animation.Apply(skeleton, current.animationLast, animationTime, current.loop, null, current.totalAlpha, MixBlend.Replace, MixDirection.In);
				float duration = current.animationEnd - current.animationStart;
				bool complete = current.loop
					? duration == 0 || (current.trackLast >= 0 && (int)(current.trackTime / duration) > (int)(current.trackLast / duration))
					: animationTime >= current.animationEnd && current.animationLast < current.animationEnd;
				if (complete) current.OnComplete();
				current.nextAnimationLast = animationTime;
				current.nextTrackLast = current.trackTime;
			}
			return applied;
		}

		TrackEntry NewEntry(int trackIndex, Animation animation, bool loop, TrackEntry last) => new TrackEntry
		{
			trackIndex = trackIndex, animation = animation ?? throw new ArgumentNullException(nameof(animation)), loop = loop,
			animationEnd = animation.Duration, mixDuration = last == null ? 0 : Data.GetMix(last.animation, animation)
		};

		void SetCurrent(int index, TrackEntry entry)
		{
			while (Tracks.Count <= index) Tracks.Add(null);
			var from = Tracks[index];
			Tracks[index] = entry;
			if (from != null)
			{
				if (entry.mixDuration > 0 && from.nextTrackLast != -1) entry.mixingFrom = from;
				else Ended(from);
			}
			entry.OnStart();
		}

		void Ended(TrackEntry entry) => entry.OnEnd();
	}
}
