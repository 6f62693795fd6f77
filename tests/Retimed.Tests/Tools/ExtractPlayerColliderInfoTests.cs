/*
 * Checks the baker that turns character prefabs into skin settings. It creates project assets,
 * attaches ExtractPlayerColliderInfo to them, starts BackeAsync and runs 2500 frames of 0.02
 * seconds so the asynchronous bake can finish. For each character skin it then expects one body
 * polygon collider, a mirrored flipped copy, fixed hitbox and arm bones, and one animation per
 * CharacterAnimationType name, with idle sampled into ten frames. Engine.Reset runs before and
 * after the test to isolate shared engine state.
 */
using System;
using System.Linq;
using Quantum.Retimed.Assets;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class ExtractPlayerColliderInfoTests : IDisposable
	{
		public ExtractPlayerColliderInfoTests() => Engine.Reset();

		public void Dispose() => Engine.Reset();

		/// <summary>
		/// Compares an FP with a float through AsFloat, to two decimal places.
		/// </summary>
		static void Near(float expected, Photon.Deterministic.FP actual) => Assert.Equal(expected, actual.AsFloat, 2);

		[Fact]
		public void BakesTheGamesCharacterPrefabsIntoTheSkinSettings()
		{
			ProjectAssets.Create(out AssetsReferences assets, out GameSettingsScriptableObject settings);
			ExtractPlayerColliderInfo baker = new GameObject("Baker").AddComponent<ExtractPlayerColliderInfo>();
			baker.Assets = assets;
			baker.GameSettings = settings;
			baker.BackeAsync();
			for (int i = 0; i < 2500; i++)
				Engine.RunFrame(0.02f);

			Assert.Equal(0, Engine.ExceptionCount);
			// No CharacterReferences objects may remain in the scene after baking.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<CharacterReferences>());
			// Animation names are expected lowercased, in the order Enum.GetNames returns them.
			string[] names = Enum.GetNames(typeof(Quantum.CharacterAnimationType)).Select(n => n.ToLowerInvariant()).ToArray();
			for (int i = 0; i < assets.CharacterSkins.Length; i++)
			{
				CharacterSkinSetting setting = settings.CharacterSkinSettings[i].Value;
				Quantum.PolygonCollider collider = setting.Colliders.Single();
				Assert.Equal(assets.CharacterSkins[i].Name + "Collider_Body", collider.Guid);
				// The body collider is the box from (-0.5,-1) to (0.5,1) with vertices in this
				// exact order. The flipped collider negates each X and keeps the same order.
				Assert.Equal(new[] { -0.5f, 0.5f, 0.5f, -0.5f }, collider.Vertices.Select(v => v.X.AsFloat));
				Assert.Equal(new[] { -1f, -1, 1, 1 }, collider.Vertices.Select(v => v.Y.AsFloat));
				Assert.Equal(collider.Vertices.Select(v => -v.X), setting.FlippedColliders.Single().Vertices.Select(v => v.X));
				Assert.Equal(new[] { 1 }, setting.HitboxBones);
				Assert.Equal(2, setting.ArmRootBone);
				Assert.Equal(names, setting.AnimationSettings.Animations.Select(a => a.Name));

				// Animations[0] is treated as idle: one second, looping, ten frames. On its last
				// frame bone 1 sits at (0,1) with no rotation and bone 2 at height 1.5.
				CharacterAnimationSettings.AnimationData idle = setting.AnimationSettings.Animations[0];
				Near(1, idle.Duration);
				Assert.True(idle.Loop);
				Assert.Equal(10, idle.Frames.Length);
				Quantum.Transform2DOffset body = idle.Frames[9].Bones[1];
				Near(0, body.Position.X);
				Near(1, body.Position.Y);
				Near(0, body.Rotation);
				Near(1.5f, idle.Frames[9].Bones[2].Position.Y);
				// Each of the two subskin death-collider entries holds a single default collider.
				Assert.Equal(2, idle.Frames[9].SubskinDeathColliders.Length);
				foreach (CharacterAnimationSettings.DeathColliders death in idle.Frames[9].SubskinDeathColliders)
					Assert.Equal(default, death.Collider.Single());
			}
		}
	}
}
