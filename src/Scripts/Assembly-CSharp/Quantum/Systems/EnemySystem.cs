/*
 * Mirrors Quantum enemy state onto Unity view objects each frame: positions, Spine animations,
 * particles, sounds and tints. `UpdateEnemies` first runs separate passes for spawners, flyers,
 * jumpers, bombs and walkers. It then makes a shared pass over all enemies for invincibility tint,
 * particle speed and life indicators. Each pass finds an entity's view through `LocalComponents`
 * by `EntityRef` and reads that entity's `LocalTime`. The `LocalTime` scale drives animation,
 * particle and sound speed, so per-entity time changes are visible. The frame is only read; all
 * writes go to view objects.
 */
using System;
using UnityEngine;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Systems;
using Quantum.Retimed.Util;

public static class EnemySystem
{
	public static unsafe void UpdateEnemies(Frame f, LocalComponents localComponents)
	{
		UpdateEnemySpawns(f, localComponents);
		UpdateFlyers(f, localComponents);
		UpdateJumper(f, localComponents);
		UpdateBomb(f, localComponents);
		UpdateWalker(f, localComponents);
		// The shared pass runs after the type-specific passes and covers every entity with an
		// Enemy component.
		var enemyFilters = f.Filters.Enemies(false);
		while (enemyFilters.Next())
		{
			var enemy = enemyFilters.Enemy;
			var localTime = enemyFilters.LocalTime;
			var time = localTime->Time;
			var speed = localTime->Scale.AsFloat;
			var localEnemies = localComponents.GetLocalEnemy(enemyFilters.Current->EntityRef);
			var enemyReferences = localEnemies.Instance;

			// An enemy is invincible while its end time still lies ahead of its own local time.
			var invincible = enemy->InvincibleEndTime > time;

			if (enemyReferences.Sprite != null)
			{
				var color = invincible ? new Color(1, 1, 1, 0.447f) : Color.white;
				enemyReferences.Sprite.color = color;
			}

			if (enemyReferences.Renderer != null)
			{
				var color = invincible ? new Color(0.655f, 0.655f, 0.655f, 0.447f) : Color.white;
				// A property block sets the tint per renderer without changing the shared
				// material.
				var mpb = new MaterialPropertyBlock();
				mpb.SetColor("_Color", color);
				enemyReferences.Renderer.SetPropertyBlock(mpb);
			}

			for (int i = 0; i < enemyReferences.Particles.Length; i++)
			{
				var main = enemyReferences.Particles[i].main;
				// Particle playback follows the enemy's local time scale.
				main.simulationSpeed = speed;
			}

			for (int i = 0; i < enemyReferences.Lifes.Length; i++)
			{
                // Indicator i is shown when `Health - 1 > i`. Health 3 shows indicators 0 and 1;
                // health 1 shows none.
                enemyReferences.Lifes[i].gameObject.SetActive(enemy->Health - 1 > i);
            }
		}
	}

	public static unsafe void UpdateWalker(Frame f, LocalComponents localComponents)
	{
		var walkerIterator = f.GetAllWalkers(false);
		while (walkerIterator.Next())
		{
			var walker = walkerIterator.Current;
			var localEnemy = localComponents.GetLocalEnemy(walker->EntityRef);
			// A direct cast, so this throws if the walker's view is not a `WalkerReferences`.
			var walkerReferences = (WalkerReferences)localEnemy.Instance;
			walkerReferences.transform.position = walker->Transform2D.Position.ToUnityVector3();
			// A walk direction of 0 counts as flipped, the same as a positive direction.
			walkerReferences.Animation.skeleton.FlipX = walker->Fields.WalkDirection >= 0;

			// True only when the walker touches nothing on any side. In that case the animation
			// changes only when it is moving downward (Fly); otherwise the current animation keeps
			// playing.
			var walkerGrounded = !walker->RaycastMovement.CollisionState.Left && !walker->RaycastMovement.CollisionState.Right && !walker->RaycastMovement.CollisionState.Above && !walker->RaycastMovement.CollisionState.Below;

			bool charging = false;
			bool running = false;
			bool stunned = false;

			walkerReferences.Animation.timeScale = walker->LocalTime.Scale.AsFloat;

			if (walkerGrounded)
			{
				if (walker->RaycastMovement.Velocity.Y < 0)
				{
					walkerReferences.Animation.EnsureAnimation("Fly", true);
				}
			}
			else if (walker->Enemy.StunnEndTime > walker->LocalTime.Time)
			{
				stunned = true;
				walkerReferences.Animation.EnsureAnimation("Stun", true);
			}
			else
			{
				switch (walker->Fields.State) {
					case WalkerState.Walking:
						// Walk playback speed is the absolute horizontal speed times a settings
						// factor, so a standing walker plays the walk at speed 0.
						float speed = Mathf.Abs(walker->RaycastMovement.Velocity.X.AsFloat) * Game.Assets.AnimationsSettings.WalkerWalkSpeed;
						walkerReferences.Animation.EnsureAnimationAndSetSpeed("Walk", speed, true);
						break;
					case WalkerState.Jumping:
						// "Jump" is started, without looping, only while `ActionStartTime` is
						// still ahead. After that the animation is left as it is.
						var start = walker->Fields.ActionStartTime > walker->LocalTime.Time;
						if (start)
						{
                            walkerReferences.Animation.EnsureAnimation( "Jump", false);
						}
						break;
					case WalkerState.Charging:
                        // Before `ActionStartTime`, the charge wind-up plays. After it, the run
                        // plays at a speed scaled by horizontal velocity, and the matching
                        // particle flag is set.
                        if (walker->Fields.ActionStartTime > walker->LocalTime.Time)
                        {
                            walkerReferences.Animation.EnsureAnimation("Charge", false);
                            charging = true;
                        }
                        else
                        {
							float runSpeed = Mathf.Abs(walker->RaycastMovement.Velocity.X.AsFloat) * Game.Assets.AnimationsSettings.WalkerRunSpeed;
                            walkerReferences.Animation.EnsureAnimationAndSetSpeed("Run", runSpeed, true);
                            running = true;
                        }
                        break;
					// Any state other than Walking, Jumping or Charging throws.
					default: throw new ArgumentOutOfRangeException();
				}
			}

			if (walkerReferences.ChargeParticle != null)
			{
                walkerReferences.ChargeParticle.SetActive(charging);
			}

            if (walkerReferences.RunParticle != null)
            {
                walkerReferences.RunParticle.SetActive(running);
            }

			if (walkerReferences.StunParticle != null)
			{
                walkerReferences.StunParticle.SetActive(stunned);
                // The stun effect is rotated every frame, even while hidden, by an amount scaled
                // by local time.
                walkerReferences.StunParticle.transform.Rotate(walkerReferences.StunParticleRotation * walker->LocalTime.Scale.AsFloat);
			}

            if (walkerReferences.RunSound != null)
            {
                // The run sound is on for the whole Charging state, wind-up included, and its
                // pitch follows local time.
                walkerReferences.RunSound.enabled = walker->Fields.State == WalkerState.Charging;
                walkerReferences.RunSound.pitch = walker->LocalTime.Scale.AsFloat;
            }
        }
	}

	public static unsafe void UpdateBomb(Frame f, LocalComponents localComponents)
	{
		var bombIterator = f.GetAllBombs(false);
		while (bombIterator.Next())
		{
			var bomb = bombIterator.Current;
			var time = bomb->LocalTime.Time;
			var explosionStart = bomb->Fields.ExplosionStartTime;

			var localEnemies = localComponents.GetLocalEnemy(bomb->EntityRef);
			// Unlike the other passes, this fetches the references with `GetComponent` instead of
			// a cast.
			var bombReferences = localEnemies.Instance.GetComponent<BombReferences>();
			bombReferences.Root.position = bomb->Transform2D.Position.ToUnityVector3();
            bombReferences.Root.rotation = bomb->Transform2D.Rotation.ToUnityQuaternion();

            // The explosion shows once local time has passed `ExplosionStartTime`.
            var exploding = time > explosionStart;

			bombReferences.Explosion.SetActive(exploding);
			bombReferences.DeathRadius.gameObject.SetActive(exploding);
			// The scale is the trigger radius times 2, which gives the circle's diameter.
			bombReferences.DeathRadius.SetLocalScale(bomb->DeathTrigger.Trigger.Radius.AsFloat * 2);

			// Alternates sprites every 1/8 s of local time. At t=0.25, round(2) is even, so the
			// normal sprite shows; at t=0.375, round(3) is odd, so the white sprite shows. An
			// unarmed bomb always shows the normal sprite.
			var blink = FPMath.RoundToInt(time * 8) % 2 == 0 || !bomb->Fields.Armed;

            bombReferences.Sprite.enabled = blink;
            bombReferences.WhiteSprite.enabled = !blink;
		}
	}

	public static unsafe void UpdateFlyers(Frame f, LocalComponents localComponents)
	{
		var iterator = f.GetAllFlyers(false);
		while (iterator.Next())
		{
			Flyer* flyer = iterator.Current;
			var localEnemy = localComponents.GetLocalEnemy(flyer->EntityRef);
            localEnemy.Instance.transform.position = flyer->Transform2D.Position.ToUnityVector3();

            var time = flyer->LocalTime.Time;

            // Sniper views get aiming and shot-timed animation. Other flyer views get speed-based
            // body tilt.
            if (localEnemy.Instance is SniperReferences sniperReferences)
            {
                var enemyShooting = flyer->EnemyShooting;
                var targetPlayerEntity = flyer->EnemyTarget.TargetEntity;
				// The aim line needs both the AIM state and a target entity that still exists.
				var targetPlayer = f.GetEntity(targetPlayerEntity);
				sniperReferences.Animation.timeScale = flyer->LocalTime.Scale.AsFloat;
                if (enemyShooting.State == EnemyShootingState.AIM && targetPlayer != null)
                {
                    sniperReferences.AimLine.enabled = true;
                    sniperReferences.AimLine.SetPosition(0, flyer->Transform2D.Position.ToUnityVector3());
                    sniperReferences.AimLine.SetPosition(1, flyer->EnemyTarget.TargetPosition.ToUnityVector3());
                }
                else
                {
                    sniperReferences.AimLine.enabled = false;
                }
                
                if (targetPlayer != null)
                {
                    // Facing is handled by flipping the skeleton toward the target. The cannon
                    // angle is computed from the negated direction with X forced positive, so it
                    // is always taken on the same side before the flip.
                    var direction = flyer->EnemyTarget.TargetPosition - flyer->Transform2D.Position;
                    sniperReferences.Animation.skeleton.FlipX = direction.X > 0;
                    direction = -direction;
                    direction.X = FPMath.Abs(direction.X);
                    var rotation = MathUtil.RotationFromDirection(direction.ToUnityVector2());
                    sniperReferences.CanonRoot.localRotation = rotation;
				}


				var nextShoot = EnemyShootingSystem.NextExpectedShot(enemyShooting, time);
                var timeToNextShoot = nextShoot.AsFloat;
                // `timeToNextShoot` counts down to the expected shot; `lastShoot` is the time
                // elapsed since the previous one.
                var lastShoot = (time - enemyShooting.LastShot).AsFloat;

				// "Shoot" is scrubbed so that its `ShootTimeStamp` moment lines up with the actual
				// shot. Before the shot, playback = stamp - remaining time; after it, playback =
				// stamp + elapsed time. With a stamp of 0.5 and a shot due in 0.2, playback is
				// 0.3. When both windows apply, the nearer event wins.
				if ((timeToNextShoot > 0 && timeToNextShoot < sniperReferences.ShootTimeStamp) 
                    || (lastShoot > 0 && lastShoot < (sniperReferences.ShootAnimationDuration - sniperReferences.ShootTimeStamp)))
                {
                    var playbackTime = sniperReferences.ShootTimeStamp - timeToNextShoot;
                    if (lastShoot < (sniperReferences.ShootAnimationDuration - sniperReferences.ShootTimeStamp)
                        && lastShoot < timeToNextShoot)
                    {
                        playbackTime = sniperReferences.ShootTimeStamp + lastShoot;
                    }
                    sniperReferences.Animation.EnsureAnimationAndSetPlaybackTime("Shoot", playbackTime, true);
                }
                else
                {
                    sniperReferences.Animation.EnsureAnimation("Idle", true);
                }

            }else if(localEnemy.Instance is FlyerReferences flyerReferences)
            {
                flyerReferences.Animation.timeScale = flyer->LocalTime.Scale.AsFloat;
                float speed = flyer->Fields.Velocity.X.AsFloat;
                // `SmoothDampAngle` keeps its state (`PreviousSpeed` and `SpeedVelocity`) on the
                // local enemy between frames, which smooths the tilt.
                speed = Mathf.SmoothDampAngle(localEnemy.PreviousSpeed, speed, ref localEnemy.SpeedVelocity, flyerReferences.RotationSmooth);
                localEnemy.PreviousSpeed = speed;
                // Body and legs tilt in proportion to the smoothed speed. The inner and outer leg
                // angles swap sides with the direction of travel.
                var rootRotation = MathUtil.RotationFromAngle(flyerReferences.RootAngleMultiplier * speed);
                var innerRotation = MathUtil.RotationFromAngle(flyerReferences.InnerLegMultiplier * speed);
                var outerRotation = MathUtil.RotationFromAngle(flyerReferences.OuterLegMutiplier * speed);

                flyerReferences.Root.localRotation = rootRotation;
                flyerReferences.RightLeg.localRotation = speed > 0 ? innerRotation : outerRotation;
                flyerReferences.LeftLeg.localRotation = speed > 0 ? outerRotation : innerRotation;
                if (flyerReferences.BoostParticle != null)
                {
                    // The boost effect shows while the dodge end time is still ahead.
                    flyerReferences.BoostParticle.SetActive(time < flyer->Fields.DodgeEndTime);
                }

                if (flyerReferences.PropellerSound != null)
                {
                    flyerReferences.PropellerSound.pitch = flyer->LocalTime.Scale.AsFloat;
                }
            }
        }
	}

	public static unsafe void UpdateJumper(Frame f, LocalComponents localComponents)
	{
        var jumpIterator = f.GetAllJumpers(false);
        while (jumpIterator.Next())
        {
			Jumper* jumper = jumpIterator.Current;
            var localEnemy = localComponents.GetLocalEnemy(jumper->EntityRef);
            var jumpReferences = (JumperReferences)localEnemy.Instance;
            jumpReferences.transform.position = jumper->Transform2D.Position.ToUnityVector3();
            var time = jumper->LocalTime.Time;

            jumpReferences.Animation.timeScale = jumper->LocalTime.Scale.AsFloat;

            // `timeToStateChange` counts down to the next state; `jumpTime` counts up from the
            // landing time.
            float timeToStateChange = (jumper->Fields.NextStateChange - time).AsFloat;
            float jumpTime = (time - jumper->Fields.JumpEndTime).AsFloat;
            // "Jump" is scrubbed in three phases: a wind-up just before take-off, the flight while
            // in the JUMPING state, and the landing tail for the rest of the animation after
            // `LandTimeStamp`. At any other time the jumper idles.
            if ((timeToStateChange < jumpReferences.JumpStartTimeStamp && jumper->Fields.State != JumperState.JUMPING) 
                || (jumper->Fields.State == JumperState.JUMPING || jumpTime < (jumpReferences.JumpAnimationDuration - jumpReferences.LandTimeStamp)))
            {
                jumpReferences.Animation.skeleton.FlipX = jumper->Fields.JumpStartPosition.X < jumper->Fields.JumpEndPosition.X;
                float playbackTime;
                if(timeToStateChange < jumpReferences.JumpStartTimeStamp && jumper->Fields.State != JumperState.JUMPING)
                {
                    // Wind-up is timed to reach `JumpStartTimeStamp` exactly at the state change.
                    // With a stamp of 0.4 and 0.1 s left, playback is 0.3.
                    playbackTime = jumpReferences.JumpStartTimeStamp - timeToStateChange;
                }else if(jumper->Fields.State == JumperState.JUMPING)
                {
                    // The real flight from jump start to jump end is mapped linearly onto the
                    // animation span from the take-off stamp to the landing stamp.
                    playbackTime = MathUtil.Remap(jumper->Fields.JumpStartTime.AsFloat, jumper->Fields.JumpEndTime.AsFloat, jumpReferences.JumpStartTimeStamp,jumpReferences.LandTimeStamp,time.AsFloat);
                }
                else
                {
                    // After landing, playback continues from `LandTimeStamp` by the time elapsed
                    // since landing.
                    playbackTime = jumpReferences.LandTimeStamp + jumpTime;
                }

                jumpReferences.Animation.EnsureAnimationAndSetPlaybackTime("Jump", playbackTime, true);
            }
            else
            {
                jumpReferences.Animation.EnsureAnimation( "Idle", true);
            }
		}
	}

	public static unsafe void UpdateEnemySpawns(Frame f, LocalComponents localComponents)
	{
		var spawnSettings = GameSettings.Instance.EnemySpawnSettings;
		// The spawn timeline in spawner local time is: target shown until delay + travel, capsule
		// shown between delay and delay + travel, explosion shown after that. With delay 1 and
		// travel 0.5, the capsule shows from 1 to 1.5 and the explosion after 1.5. At exactly 1.5,
		// neither shows, because both comparisons are strict.
		var spawnStart = spawnSettings.CapsuleSpawnDelay + spawnSettings.CapsuleTravelTime;

		var spawnIterator = f.GetAllEnemySpawners(false);
		while (spawnIterator.Next())
		{
			var spawner = spawnIterator.Current;
			var localEnemySpawner = localComponents.GetLocalEnemySpawner(spawner->EntityRef);
			var spawnerReferences = localEnemySpawner.References;
			var time = spawner->LocalTime.Time;

            var showCapsule = time > spawnSettings.CapsuleSpawnDelay && time < spawnStart;
            var showExplosion = time > spawnStart;

			spawnerReferences.Target.SetActive(time < spawnStart);
            spawnerReferences.Capsule.gameObject.SetActive(showCapsule);
            spawnerReferences.Explosion.SetActive(showExplosion);
			spawnerReferences.DeathRadius.gameObject.SetActive(showExplosion);

            if (showCapsule)
            {
                var capsulePercentage = FPMathUtil.InverseLerp(spawnSettings.CapsuleSpawnDelay, spawnStart, time);
                // The capsule moves linearly from the fixed world point (0, 20) to the spawner's
                // position as the travel time passes.
                var capsulePosition = Vector2.Lerp(new Vector2(0, 20), spawner->Transform2D.Position.ToUnityVector2(), capsulePercentage.AsFloat);

                spawnerReferences.Capsule.position = capsulePosition;
            }


            if (showExplosion)
            {
				// The death radius is scaled to the trigger's diameter.
				spawnerReferences.DeathRadius.SetLocalScale(spawner->DeathTrigger.Trigger.Radius.AsFloat * 2);
			}
		}
	}
}
