/*
 * Brings each icicle's view in line with the simulation. A locally stored applied state is stepped
 * forward one state at a time until it matches, so each state's entry effects run even if several
 * states passed between frames. Sprites are then swapped when the color id changes, and the
 * droppable part is moved to the simulated position.
 */
using Quantum;
using UnityEngine;
using Spine.Unity;

public static class IcicleSystem
{
	public static unsafe void ApplyIcicleStates(Frame f, LocalComponents localComponents)
	{
		var iterator = f.GetAllIcicles();
		while (iterator.Next())
		{
			Icicle* icicle = iterator.Current;

			var localIcicle = localComponents.GetLocalIcicle(icicle->EntityRef);

			// Each step enters the next state in order, wrapping from the fifth state back to the
			// first.
			while (icicle->Fields.State != localIcicle.StateApplyed)
			{
				localIcicle.StateApplyed = (IcicleState)(((int)localIcicle.StateApplyed + 1) % 5);

				// The droppable part is hidden only while the icicle is in the Destroyed state.
				localIcicle.Reference.Droppable.gameObject.SetActive(localIcicle.StateApplyed != IcicleState.Destroyed);
				switch (localIcicle.StateApplyed)
				{
					case IcicleState.IceCrystal: 
						localIcicle.Reference.BrokenRoot.SetActive(false);
						// Entering IceCrystal hides the broken pieces and clears the applied hit
						// flag, so the next break can show them again.
						localIcicle.AppliedBulletHit = false;
						break;
					case IcicleState.HangGrowth:
					    var anim = localIcicle.Reference.GrowthAnimation;
                        anim.gameObject.SetActive(true);
                        var entry = anim.state.SetAnimation(0, "Icicle_grow", false);
                        // Stretches the grow animation over `RespawnDuration + LayingDuration`. A
                        // 2 s animation over 4 s plays at timeScale 0.5.
                        entry.timeScale = entry.animation.Duration / (Game.Assets.IcicleSettings.RespawnDuration + Game.Assets.IcicleSettings.LayingDuration);
						entry.TrackTime = 0;
                        // Restarting at track time 0 and applying at once shows the first grow
                        // pose immediately.
                        anim.state.Apply(anim.skeleton);

						break;
					case IcicleState.Destroyed:
						{
							// Pieces are shown only when the hit flag differs from the last
							// applied value and the icicle was hit by a bullet; a non-bullet
							// destroy only records the flag.
							if(icicle->Fields.HitByBullet != localIcicle.AppliedBulletHit)
							{
								if (icicle->Fields.HitByBullet)
								{
                                    var destroyPieces = localIcicle.Reference.BrokenRoot;
                                    destroyPieces.SetActive(true);
                                    // This uses the droppable's position from the previous update,
                                    // because the move below runs after the state steps.
                                    destroyPieces.transform.position = localIcicle.Reference.Droppable.position;

									for (int i = 0; i < localIcicle.Reference.BrokenRigidbodies.Length; i++)
									{
                                        // Default part positions are indexed per piece, so the
                                        // settings need at least as many entries as there are
                                        // broken rigidbodies.
                                        var defaultLocalPosition = Quantum.GameSettings.Instance.IcicleSettings.DefaultPartPositions[i];
                                        var piece = localIcicle.Reference.BrokenRigidbodies[i];
                                        piece.transform.localPosition = defaultLocalPosition.ToUnityVector3();
                                        // The impact angle in radians gives the force direction.
                                        // The force is scaled by `DestroyForce` and applied at the
                                        // impact point.
                                        var forceDirection = MathUtil.DirectionFromRadAngle(icicle->Fields.ImpactDirection.AsFloat) * Game.Assets.IcicleSettings.DestroyForce;
                                        piece.AddForceAtPosition(forceDirection, icicle->Fields.ImpactPosition.ToUnityVector2());
                                    }
                                }

								localIcicle.AppliedBulletHit = icicle->Fields.HitByBullet;
                            }

						}break;
				}
			}


			if (icicle->Fields.ColorID != localIcicle.AppliedColorID)
			{
				// The skin is indexed by color id, and `BrokenRenderers` must have at least as
				// many entries as the skin has pieces.
				var skin = Game.Assets.ColorSkins[icicle->Fields.ColorID];
				localIcicle.Reference.Renderer.sprite = skin.Icicle;
				for (int i = 0; i < skin.BrokenIciclePieces.Length; i++)
				{
					localIcicle.Reference.BrokenRenderers[i].sprite = skin.BrokenIciclePieces[i];
				}
				localIcicle.AppliedColorID = icicle->Fields.ColorID;
            }

			localIcicle.Reference.Droppable.position = icicle->Transform2D.Position.ToUnityVector3();
		}
	}
}
