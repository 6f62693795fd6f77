using System;
using System.Linq;
using Quantum.Retimed.Assets;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class ExtractPlayerColliderInfoTests : IDisposable
	{
		public ExtractPlayerColliderInfoTests() => Engine.Reset();

		public void Dispose() => Engine.Reset();

		static void Rig(CharacterSkin skin)
		{
			CharacterReferences prefab = skin.CharacterPrefab;
			SkeletonData data = prefab.SkeletonAnimation.skeletonDataAsset.GetSkeletonData(false);
			data.Bones.Add(new BoneData { Index = 1, Name = "body", X = 0.5f, Y = 1, Rotation = 30 });
			data.Bones.Add(new BoneData { Index = 2, Name = "arm", X = 0.25f, Y = 1.5f });
			data.Animations.Add(new Spine.Animation("idle", 0.25f));
			skin.AnimationSettings.Animations.Add(new AnimationData { Name = "idle", Loop = true, Speed = 1 });
			Engine.Prefab(() =>
			{
				prefab.gameObject.AddComponent<SkeletonUtility>().skeletonRenderer = prefab.SkeletonAnimation;
				GameObject body = new GameObject("Body");
				body.transform.SetParent(prefab.transform, false);
				body.AddComponent<SkeletonUtilityBone>().boneName = "body";
				prefab.HitBoxes = new[] { body.AddComponent<PolygonCollider2D>() };
				prefab.HitBoxes[0].points = new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 0.5f), new Vector2(1, 2), new Vector2(-1, 2) };
				prefab.ArmRoot.gameObject.AddComponent<SkeletonUtilityBone>().boneName = "arm";
				Vector2 a = MathUtil.RadRotate(new Vector2(1, 0.5f), 0.5f), b = MathUtil.RadRotate(new Vector2(-1, 0.5f), 0.5f);
				prefab.Parts[0].mesh = new Mesh { vertices = new Vector3[] { a, b, -a, -b } };
				return body;
			});
		}

		static void Near(float expected, Photon.Deterministic.FP actual) => Assert.Equal(expected, actual.AsFloat, 2);

		[Fact]
		public void BakesHitboxesFlippedCollidersBonePosesAndDeathBoxesIntoTheSkinSettings()
		{
			ProjectAssets.Create(out AssetsReferences assets, out GameSettingsScriptableObject settings);
			foreach (CharacterSkin skin in assets.CharacterSkins)
				Rig(skin);
			ExtractPlayerColliderInfo baker = new GameObject("Baker").AddComponent<ExtractPlayerColliderInfo>();
			baker.Assets = assets;
			baker.GameSettings = settings;
			baker.BackeAsync();
			for (int i = 0; i < 200; i++)
				Engine.RunFrame(0.02f);

			Assert.Equal(0, Engine.ExceptionCount);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<CharacterReferences>());
			CharacterSkinSetting setting = settings.CharacterSkinSettings[1].Value;
			Quantum.PolygonCollider collider = setting.Colliders.Single();
			Assert.Equal("PirateCollider_Body", collider.Guid);
			Assert.Equal(new[] { -1f, 1, 1, -1 }, collider.Vertices.Select(v => v.X.AsFloat));
			Assert.Equal(4, collider.Normals.Length);
			Assert.Equal(collider.Vertices.Select(v => -v.X), setting.FlippedColliders.Single().Vertices.Select(v => v.X));
			Assert.Equal(new[] { 1 }, setting.HitboxBones);
			Assert.Equal(2, setting.ArmRootBone);

			CharacterAnimationSettings.AnimationData idle = setting.AnimationSettings.Animations.Single();
			Assert.Equal("idle", idle.Name);
			Near(0.25f, idle.Duration);
			Assert.Equal(3, idle.Frames.Length);
			Quantum.Transform2DOffset body = idle.Frames[2].Bones[1];
			Near(0.5f, body.Position.X);
			Near(1f, body.Position.Y);
			Near(30 * Mathf.Deg2Rad, body.Rotation);
			Near(1.5f, idle.Frames[2].Bones[2].Position.Y);
			foreach (CharacterAnimationSettings.DeathColliders death in idle.Frames[2].SubskinDeathColliders)
			{
				CharacterAnimationSettings.RotatedBox2D box = death.Collider.Single();
				Near(0.5f, box.Extends.X * box.Extends.Y);
				Near(0, box.Position.X);
				Near(0, box.Position.Y);
			}
		}
	}
}
