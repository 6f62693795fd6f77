using System;
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using Xunit;
using QCameraSystem = Quantum.Retimed.Systems.CameraSystem;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class QuantumViewTests : IDisposable
	{
		public QuantumViewTests()
		{
			Engine.Reset();
			Game.Assets = ScriptableObject.CreateInstance<AssetsReferences>();
			Game.Assets.PlayerInputSetting = new PlayerInputSettings();
			Game.Assets.GeneralGrassSettings = new GrassSettings();
			Game.Assets.AnimationsSettings = new AnimationsSettings();
			Game.Assets.DefaultCamerSetting = new CameraBoundsSetting();
			GameSettings.Instance = new GameSettings { GeneralBulletSettings = new GeneralBulletSettings(), EnemySpawnSettings = new EnemySpawnSettings(), AnimationSettings = new AnimationSettings() };
		}

		public void Dispose()
		{
			Game.Current = null;
			Game.Assets = null;
			GameSettings.Instance = null;
			Engine.Reset();
		}

		static T Inactive<T>(string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		[Fact]
		public unsafe void WorldSessionTicksAndRaisesCreateAndDestroyForAnEntityOfTheFrame()
		{
			UnityDB.Init(true);
			Game.Current = Inactive<Game>("Game");
			Game.Current.PlayRoundSettings = new RoundSettings();
			LevelReferences references = Inactive<LevelReferences>("Level");
			references.Backgrounds = new LevelBackground[0];
			references.Clouds = new Cloud[0];
			references.EffectRegions = new global::EffectRegion[0];
			references.Icicles = new IcicleReferences[0];
			references.SimpleGrasRoots = new LevelReferences.SimpleGrassRoot[0];
			references.DynamicGrasRoots = new Transform[0];
			references.SlomotionMaterials = new Renderer[0];
			references.Animations = new LevelReferences.SimpleAnimation[0];
			references.UnityAnimations = new UnityEngine.Animation[0];
			Camera camera = new GameObject("Camera").AddComponent<Camera>();

			QuantumWorld world = new QuantumWorld(new RoundSettings { LevelMode = LevelMode.Controller }, references, default, camera);
			List<(bool, EntityRef)> seen = new List<(bool, EntityRef)>();
			world.LocalComponents.OnCreate += e => seen.Add((true, e));
			world.LocalComponents.OnDestroy += e => seen.Add((false, e));
			try
			{
				int fps = world.Session.SessionConfig.UpdateFPS;
				world.Session.Update(0);
				Frame f = world.QuantumGame.Frames.Current;
				world.Session.Update(3.5 / fps);
				Assert.Equal(3, f.Number);
				Assert.Equal(3 * (FP._1 / fps), f.Global->Time.Time);

				EntityRef teleporter = f.CreateTeleporter()->EntityRef;
				world.Session.Update(1.0 / fps);
				Assert.Equal(new[] { (true, teleporter) }, seen);
				f.Destroy(teleporter);
				world.Session.Update(1.0 / fps);
				Assert.Equal(new[] { (true, teleporter), (false, teleporter) }, seen);
			}
			finally
			{
				world.Destroy();
			}
		}

		[Fact]
		public unsafe void ApplyVisualsLaysTheBulletTrailIntoItsLineRenderer()
		{
			using Frame f = new Frame(new RuntimeConfig(), 1);
			Bullet* bullet = f.CreateBullet();
			bullet->Transform2D.Position = new FPVector2(4, -1);
			FPVector2[] trail = { new FPVector2(1, 1), new FPVector2(2, 3), new FPVector2(4, -1) };
			foreach (FPVector2 point in trail) bullet->BulletComponent.Positions.Add(point);

			BulletReference reference = new GameObject("Bullet").AddComponent<BulletReference>();
			reference.LineRenderers = new[] { reference.gameObject.AddComponent<LineRenderer>(), new GameObject("Second").AddComponent<LineRenderer>() };
			LocalComponents local = new LocalComponents();
			local.GetLocalBullet(bullet->EntityRef).Reference = reference;

			BulletSystem.ApplyVisuals(f, local);

			LineRenderer line = reference.LineRenderers[0];
			Assert.True(line.enabled);
			Assert.False(reference.LineRenderers[1].enabled);
			Assert.Equal(trail.Length, line.positionCount);
			for (int i = 0; i < trail.Length; i++) Assert.Equal(trail[i].ToUnityVector3(), line.GetPosition(i));
			Assert.Equal(new Vector3(4, -1, 0), reference.transform.position);
		}

		static unsafe Quantum.CameraPosition SettleCamera(bool followFirst)
		{
			using Frame f = new Frame(new RuntimeConfig(), 2);
			FPVector2[] positions = { new FPVector2(-20, 2), new FPVector2(12, -2) };
			foreach (FPVector2 position in positions)
			{
				Player* player = f.CreatePlayer();
				player->Transform2D.Position = position;
				player->PlayerDeath.State = DeathState.Alive;
			}
			CameraMovement movement = default;
			movement.DefaultPosition.CameraPosition.OrthographicSize = 5;
			movement.CurrentPosition = movement.DefaultPosition;
			for (int i = 0; i < 600; i++) QCameraSystem.UpdateCameraPositionAndVelocity(f, &movement, followFirst, FP._1 / 60);
			return movement.CurrentPosition.CameraPosition;
		}

		[Fact]
		public void CameraSettlesBetweenTwoPlayersAndSizesToCoverBoth()
		{
			Quantum.CameraPosition camera = SettleCamera(false);
			Assert.Equal(-4f, camera.Position.X.AsFloat, 0.01f);
			Assert.Equal(0f, camera.Position.Y.AsFloat, 0.01f);
			Assert.True(camera.OrthographicSize.AsFloat * 16 / 9 >= 16);
		}

		[Fact]
		public void CameraFollowingTheFirstPlayerIgnoresTheSecond()
		{
			Quantum.CameraPosition camera = SettleCamera(true);
			Assert.Equal(-20f, camera.Position.X.AsFloat, 0.01f);
			Assert.Equal(2f, camera.Position.Y.AsFloat, 0.01f);
			Assert.Equal(5f, camera.OrthographicSize.AsFloat, 0.01f);
		}
	}
}
