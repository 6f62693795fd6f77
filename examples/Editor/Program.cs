/*
 * Creates the project assets and settings, then runs the collider-extraction component one frame
 * at a time until it logs "Finished". It then prints each character skin's hitbox bones, arm root
 * bone and collider vertices. For each animation it also prints the duration, the frame count, and
 * the first frame's bone poses and death boxes. Returns 1 if the loop ends on an exception before
 * finishing, otherwise 0.
 */
using System;
using System.Linq;
using Quantum.Retimed.Assets;
using UnityEngine;

static class Program
{
	static int Main()
	{
		ProjectAssets.Create(out AssetsReferences assets, out GameSettingsScriptableObject settings);
		ExtractPlayerColliderInfo baker = new GameObject("ExtractPlayerColliderInfo").AddComponent<ExtractPlayerColliderInfo>();
		baker.Assets = assets;
		baker.GameSettings = settings;

		bool finished = false;
		// The handler is subscribed before the bake starts, so the "Finished" message cannot
		// arrive unseen. Any other message leaves the flag unchanged.
		Application.logMessageReceived += (condition, stackTrace, type) => finished |= condition == "Finished";
		baker.BackeAsync();
		// Advances in 1/60 s steps and also stops once an exception is counted, so a failed bake
		// cannot keep the loop running forever.
		while (!finished && Engine.ExceptionCount == 0)
			Engine.RunFrame(1f / 60f);
		if (!finished)
			return 1;

		// Indexes CharacterSkinSettings in parallel with CharacterSkins, so it needs at least as
		// many entries as there are skins.
		for (int i = 0; i < assets.CharacterSkins.Length; i++)
		{
			CharacterSkinSetting setting = settings.CharacterSkinSettings[i].Value;
			Console.WriteLine($"{assets.CharacterSkins[i].Name}: hitbox bones [{string.Join(", ", setting.HitboxBones)}], arm root bone {setting.ArmRootBone}");
			// Normal and flipped colliders are printed as one list, with each vertex coordinate
			// rounded to two decimals.
			foreach (Quantum.PolygonCollider collider in setting.Colliders.Concat(setting.FlippedColliders))
				Console.WriteLine($"  {collider.Guid}: {string.Join(" ", collider.Vertices.Select(v => $"({v.X.AsFloat:0.##}, {v.Y.AsFloat:0.##})"))}");
			foreach (CharacterAnimationSettings.AnimationData animation in setting.AnimationSettings.Animations)
			{
				// Only frame 0 is read, so every animation needs at least one frame or the
				// indexing throws here.
				CharacterAnimationSettings.AnimationFrame frame = animation.Frames[0];
				string bones = string.Join(" ", frame.Bones.Select(b => $"({b.Position.X.AsFloat:0.##}, {b.Position.Y.AsFloat:0.##}, {b.Rotation.AsFloat:0.##})"));
				string deaths = string.Join(" ", frame.SubskinDeathColliders.SelectMany(d => d.Collider).Select(b => $"[{b.Position.X.AsFloat:0.##}, {b.Position.Y.AsFloat:0.##} ±{b.Extends.X.AsFloat:0.##}x{b.Extends.Y.AsFloat:0.##} {b.Rotation.AsFloat:0.##}]"));
				Console.WriteLine($"  {animation.Name}: {animation.Duration.AsFloat:0.##} s, {animation.Frames.Length} frames; frame 0 bones {bones}; death boxes {deaths}");
			}
		}
		return 0;
	}
}
