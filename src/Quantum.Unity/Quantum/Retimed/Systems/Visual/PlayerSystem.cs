/*
 * Copies player state from Quantum frames onto Unity player objects: position, visibility, slide
 * sound, dash ghosts, Spine pose, arm IK, aim arrow and mouse crosshair. UpdatePlayers takes local
 * players from the predicted frame and other players from a buffered earlier Player snapshot, then
 * runs ApplyPosition and UpdateVisuals for each. UpdateVisuals compares against the animation type
 * and facing it last applied, kept in a per-entity local animation record, to act only on changes.
 * A static constructor configures a contact filter for arrow blocking, and BoxCast sweeps a
 * shrunken collider box against surfaces.
 */
using MS.ECS;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;

public static class PlayerSystem
{
    private static ContactFilter2D _arrowFilter;

    public static unsafe void UpdatePlayers(Frame predicted, Frame verified, int[] localPlayers, Player[,] previousPlayerState, LocalComponents localComponents)
    {
        var playerIterator = predicted.GetAllPlayers();

        while (playerIterator.Next())
        {
            // Dereferencing copies the component out of the frame, so the calls below read the
            // simulation but never write to it.
            var playerEntity = *playerIterator.Current;

            // Players listed in localPlayers are drawn straight from the predicted frame.
            if (Extensions.Contains(localPlayers, (int)playerEntity.Fields.PlayerRef))
            {
                ApplyPosition(playerEntity, localComponents);
                UpdateVisuals(predicted, playerEntity, localComponents);
            }
        }

        // Picks a row of the previousPlayerState ring, which has FRAME_DELAY + 1 rows; with a
        // delay of 2 and predicted.Count 7 the row is (7 + 1) % 3 = 2.
        var previousFrameIndex = (predicted.Count + 1) % (QuantumWorld.FRAME_DELAY + 1);

        // Non-local players are enumerated from the verified frame but drawn from the buffered
        // snapshot matched by PlayerRef.
        playerIterator = verified.GetAllPlayers();

        while (playerIterator.Next())
        {
            var playerRef = (*playerIterator.Current).Fields.PlayerRef;

            if (Extensions.Contains(localPlayers, (int)playerRef))
                continue;

            var playerIndex = -1;
            // Searches the five buffered slots of that row for this PlayerRef; a player with no
            // buffered entry is skipped this frame.
            for(var trackIndex = 0;trackIndex < 5;trackIndex++)
            {
                if (previousPlayerState[previousFrameIndex, trackIndex].Fields.PlayerRef == playerRef)
                {
                    playerIndex = trackIndex;
                    break;
                }
            }
            if(playerIndex < 0)
                continue;
            
            var previousPlayer = previousPlayerState[previousFrameIndex, playerIndex];
            ApplyPosition(previousPlayer, localComponents);
            // Visuals still receive the predicted frame, which here only supplies the
            // level-selection flag.
            UpdateVisuals(predicted, previousPlayer, localComponents);
        }
    }

    /// <summary>
    /// Moves the Unity object to the simulation position lowered by the Y box extent of the player
    /// shape, and makes its rigidbody kinematic so Unity physics does not push it off that
    /// position.
    /// </summary>
    private static void ApplyPosition(Player player, LocalComponents localComponents)
    {
        var animationInstance = localComponents.GetPlayerInstance(player.EntityRef);
        var playerReferences = animationInstance.Player;

        if (playerReferences != null)
        {
            var position = player.Transform2D.Position;
            position.Y -= GameSettings.Instance.PlayerSettings.Shape.BoxExtents.Y;

            playerReferences.transform.position = FPMathUtils.ToUnityVector3(position);
            playerReferences.RigidBody.isKinematic = true;
        }
    }

    public static unsafe void UpdateVisuals(Frame predicted, Player playerEntity, LocalComponents localComponents)
    {
        var animationInstance = localComponents.GetPlayerInstance(playerEntity.EntityRef);
        var playerReferences = animationInstance.Player;

        if (playerReferences == null)
            return;

        var gAnimationSettings = Game.Assets.AnimationsSettings;
        var shotsPerSecond      = GameSettings.Instance.PlayerSettings.ShotsPerSecond;
        var characterReferences = localComponents.GetPlayerInstance(playerEntity.EntityRef).Character;
        var localTime           = playerEntity.LocalTime;
        var playerMovement      = playerEntity.PlayerMovement;
        var raycastMovement     = playerEntity.RaycastMovement;
        var shots               = playerEntity.Shots;
        var localAnimation      = localComponents.GetLocalPlayerAnimation(playerEntity.EntityRef);
        var playerAnimation     = playerEntity.PlayerAnimation;
        var playerSkin          = playerEntity.PlayerSkin;
        // Animation settings come from the base skin, so every sub-skin and color of a skin shares
        // them.
        var settings            = GameSettings.Instance.CharacterSkinSettings[playerSkin.BaseSkinID].AnimationSettings;

        // The object is hidden during level selection and while the death state is Dying.
        playerReferences.gameObject.SetActive(!predicted.Global->Round.LevelSelection && playerEntity.PlayerDeath.State != DeathState.Dying);

        if (playerMovement.CurrentMode == MovementMode.RaycastSlide)
        {
            // Slide speed is mapped to 0–1 between the min and max slide speeds, clamped; min 2,
            // max 6 and speed 4 give 0.5, which then interpolates volume and pitch.
            var t = Mathf.InverseLerp(gAnimationSettings.MinSlideSpeed, gAnimationSettings.MaxSlideSpeed, raycastMovement.Velocity.Magnitude.AsFloat);
            playerReferences.Slide.volume = Mathf.Lerp(gAnimationSettings.MinSlideVolume, gAnimationSettings.MaxSlideVolume, t);
            // Pitch is also scaled by the player's local time scale, so the slide sound drops in
            // pitch when that scale is below 1.
            playerReferences.Slide.pitch = Mathf.Lerp(gAnimationSettings.MinSlidePitch, gAnimationSettings.MaxSlidePitch, t) * localTime.Scale.AsFloat;
        }
        else
        {
            playerReferences.Slide.volume = 0;
        }

        // Slide effect objects change only when the animation type differs from the one applied on
        // the last call.
        if (playerAnimation.Current.Type != localAnimation.AppliedAnimation)
        {
            if (localAnimation.AppliedAnimation == CharacterAnimationType.Sliding)
            {
                playerReferences.SlidingRight.SetActive(false);
                playerReferences.SlidingLeft.SetActive(false);
            }
            else if (playerAnimation.Current.Type == CharacterAnimationType.Sliding)
            {
                playerReferences.SlidingLeft.SetActive(playerMovement.WallNormal == 1);
                playerReferences.SlidingRight.SetActive(playerMovement.WallNormal == -1);
            }
        }

        var dashFadeDuration = GameSettings.Instance.AnimationSettings.DashFadeDuration.AsFloat;
        for (var i = 0; i < characterReferences.Ghosts.Length; i++)
        {
            // Every ghost gets the same ghost position and spawn time buffers plus local time, and
            // fades over the dash fade duration.
            characterReferences.Ghosts[i].UpdateRenderers(playerAnimation.GhostPositionsSize, playerAnimation.GhostPositions(), playerAnimation.GhostSpawnTimes(), localTime.Time.AsFloat, dashFadeDuration);
        }

        // The aim arrow shows only with shots left, the fire interval elapsed and no shoot
        // animation playing; at 2 shots per second it returns once more than 0.5 s of local time
        // has passed since the last shot.
        var hasShots = shots.ShotsLeft > 0 && shots.LastShot + 1 / shotsPerSecond < localTime.Time && playerAnimation.Current.Type != CharacterAnimationType.Shoot;
        playerReferences.Arrow.gameObject.SetActive(hasShots);

        var lastSettings = settings.Animations[(int)playerAnimation.Previous.Type];
        var nextSettings = settings.Animations[(int)playerAnimation.Current.Type];

        // Poses the skeleton as a blend of the previous animation at its track time and the
        // current animation at its track time, weighted by MixPercentage.
        SpineUtil.PoseSkeleton(characterReferences.SkeletonAnimation.Skeleton, lastSettings.Name, playerAnimation.Previous.TrackTime.AsFloat, lastSettings.Loop, playerAnimation.MixPercentage.AsFloat, nextSettings.Name, playerAnimation.Current.TrackTime.AsFloat, nextSettings.Loop);

        // FlipX is written only when facing changed since the last applied call.
        if (playerAnimation.Direction != localAnimation.AppliedDirection)
            characterReferences.SkeletonAnimation.skeleton.FlipX = playerAnimation.Direction;

        characterReferences.IKArm.position = FPMathUtils.ToUnityVector3(playerAnimation.TargetIKPosition);

        // A manual update with zero delta applies the pose and IK target without advancing
        // animation time, since track times come from the simulation.
        characterReferences.SkeletonAnimation.ManualUpdate = true;
        characterReferences.SkeletonAnimation.Update(0);

        // Hand rotation is skipped on the call where facing flips, because AppliedDirection keeps
        // the old value until the end of this method.
        if (playerAnimation.Direction == localAnimation.AppliedDirection)
        {
            // Adds the skin's pistol rotation offset to the target angle and scales the resulting
            // direction, both by ToOneMinusOne of the facing flag, before turning it into the hand
            // rotation.
            var armOffset     = MathUtil.ToOneMinusOne(playerAnimation.Direction) * settings.PistolRotationOffset; 
            var fixedRotation = MathUtil.DirectionFromAngle((playerAnimation.TargetAngle + armOffset).AsFloat) * -(float)MathUtil.ToOneMinusOne(playerAnimation.Direction);
            var rotation      = MathUtil.RotationFromDirection(fixedRotation);
            
            characterReferences.IKHand.rotation = rotation;
        }

        playerReferences.Arrow.rotation = MathUtil.RotationFromAngle(playerAnimation.TargetAngle.AsFloat);
        playerReferences.Arrow.position = FPMathUtils.ToUnityVector3(playerAnimation.BarrelPosition);
        // The shader's _Distance property receives the simulated arrow distance.
        playerReferences.ArrowSprite.material.SetFloat("_Distance", playerAnimation.ArrowDistance.AsFloat);

        var rootPosition       = playerEntity.Transform2D.Position + Quantum.Retimed.Systems.PlayerSystem.CenterToRoot;
        var baseSkin           = playerEntity.PlayerSkin.BaseSkinID;
        var characterSkin      = GameSettings.Instance.CharacterSkinSettings[baseSkin];
        // Hand anchor in world space: the arm-root bone position from the current pose, plus the
        // skin's root offset, plus the entity position moved by CenterToRoot.
        var targetHandPosition = settings.GetBonePosition(characterSkin.ArmRootBone, playerAnimation).Position + settings.RootOffset + rootPosition;
        // The crosshair sits at that anchor plus the mouse cursor's offset and the configured aim
        // cross offset.
        playerReferences.MouseCross.transform.position = FPMathUtils.ToUnityVector2(targetHandPosition) + localComponents.MouseCursor.MousePosition + Game.Assets.PlayerInputSetting.AimCrossOffset;
        // Only the player bound to the mouse cursor shows the crosshair, and only while the system
        // cursor is hidden.
        playerReferences.MouseCross.gameObject.SetActive(playerEntity.EntityRef == localComponents.MouseCursor.Player && !Game.Current.CursorVisible);

        // These are stored last so that this call's comparisons above used the previous values.
        localAnimation.AppliedDirection = playerAnimation.Direction;
        localAnimation.AppliedAnimation = playerAnimation.Current.Type;
    }

    /// <summary>
    /// Sweeps a box 90% of the collider's size from distance behind it to distance ahead, a length
    /// of 2 × distance, with hits written into the shared Game.RaycastHits buffer. It skips pairs
    /// set to ignore collision and, when asked, colliders tagged NonClimable, and returns null when
    /// no hit qualifies.
    /// </summary>
    private static Collider2D BoxCast(CapsuleCollider2D collider, int raycastLayers, Vector2 direction, float distance, bool ignoreNonClimables, bool drawGizmo)
    {
        var origin       = (Vector2)collider.transform.position + collider.offset - direction * distance;
        var checkSize    = collider.size * 0.9f;

        var hitCount = Physics2D.BoxCastNonAlloc(origin, checkSize, collider.transform.rotation.eulerAngles.z, direction, Game.RaycastHits, distance * 2, raycastLayers);

        for (var hitIndex = 0; hitIndex < hitCount; hitIndex++)
        {
            var collision = Game.RaycastHits[hitIndex].collider;

            if (Physics2D.GetIgnoreCollision(collider, collision))
                continue;

            if (ignoreNonClimables && collision.CompareTag("NonClimable"))
                continue;

            // A dot product below -cos 45° means the hit normal points back against the sweep
            // within 45 degrees; a wall hit head-on gives -1 and is returned.
            if (Vector3.Dot(Game.RaycastHits[hitIndex].normal, direction) < -0.70710677f) 
                return collision;
        }

        return null;
    }

    /// <summary>
    /// Runs once before the class is first used. The filter accepts triggers, only layers in
    /// ArrowBlockMask, and only colliders with depth between -100 and 2.9.
    /// </summary>
    static PlayerSystem()
    {
        _arrowFilter.useTriggers = true;
        _arrowFilter.SetLayerMask(Game.Assets.ArrowBlockMask);
        _arrowFilter.useDepth    = true;
        _arrowFilter.minDepth    = -100;
        _arrowFilter.maxDepth    = 2.9f;
        _arrowFilter.useOutsideDepth = false;
    }
}
