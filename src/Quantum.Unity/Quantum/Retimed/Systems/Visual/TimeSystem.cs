/*
 * Drives the visual side of slow motion. UpdateSlomotionVisuals keeps each simulated slow-motion
 * circle's local object, start and loop sounds, and scale tween in step with the circle, and
 * places bullet ripples from their spawn data. For purely local objects, SetLocalTimeScales picks
 * each entry's Scale by whether it lies inside an active circle, UpdateTime accumulates Time from
 * that scale, and the ApplyLocal methods feed the results to grass shaders, custom-time materials
 * and animations. ApplySoundTimeScales and ApplyParticleTimeScales instead read the LocalTime
 * scale computed by the simulation.
 */
using MS.ECS;
using MS.Extensions;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Components;
using Quantum.Retimed.Util;
using UnityEngine;
using ModifierEnumExtensions = Quantum.ModifierEnumExtensions;

// Update local time scale based on its relative distance to slomotion bubbles
// Apply local time scales to particles and sounds
public static class TimeSystem
{
    /// <summary>
    /// Scratch buffer with five slots, refilled with player root positions on each
    /// ApplyLocalDynamicGrassTimeScales call.
    /// </summary>
    public static Vector2[] _cachedPlayerPositions = new Vector2[5];
    public const float       SLOMOTION_TIME_SCALE    = 0.2f;

    public static unsafe void UpdateSlomotionVisuals(Frame f, LocalComponents localComponents)
    {
        var bulletSettings = GameSettings.Instance.GeneralBulletSettings;

        var slomotionCircleIter = f.Filters.SlowmotionCircles();
        // The bubble size modifier scales every circle's tween value below.
        var bubbleSizemodifier = ModifierEnumExtensions.Value(f.Global->Modifier.SlowmotionBubbleSize);
        while (slomotionCircleIter.Next())
        {
            var slomotionCircle = slomotionCircleIter.SlowmotionCircle;
            var localSlomotionCircle = localComponents.GetLocalSlowmotionCircle(slomotionCircleIter.Current->EntityRef);

            var position               = slomotionCircleIter.Transform2D->Position;
            localSlomotionCircle.Root.position = FPMathUtils.ToUnityVector3(position);

            // Sounds start only on the call where the circle turns active, because TweenExpanding
            // is updated after these checks.
            if (slomotionCircle->IsActive && !localSlomotionCircle.TweenExpanding)
            {
                localSlomotionCircle.SoundStart.volume = Game.Assets.AudioSettings.SlomotionBubbleStartVolume;
                localSlomotionCircle.SoundLoop.volume = Game.Assets.AudioSettings.SlomotionBubbleLoopVolume;
                localSlomotionCircle.SoundStart.Play();

                // The loop is scheduled 0.125 s after the start sound on the audio DSP clock.
                localSlomotionCircle.SoundLoop.PlayScheduled(UnityEngine.AudioSettings.dspTime + 0.125);
            }

            if (!slomotionCircle->IsActive && localSlomotionCircle.TweenExpanding)
            {
                localSlomotionCircle.SoundStart.Stop();
                localSlomotionCircle.SoundLoop.Stop();
            }

            // On each state change the tween reverses from the current time and the circle is
            // shown, so the shrink animation is visible as well.
            if (slomotionCircle->IsActive != localSlomotionCircle.TweenExpanding)
            {
                localSlomotionCircle.ScaleTween.SetDirection(slomotionCircle->IsActive, Time.time);
                localSlomotionCircle.TweenExpanding = slomotionCircle->IsActive;
                localSlomotionCircle.Circle.SetActive(true);
            }

            if (localSlomotionCircle.ScaleTween.IsRunning())
            {
                var scale = localSlomotionCircle.ScaleTween.GetValue(Time.time);
                localSlomotionCircle.Circle.transform.SetLocalScale(scale * bubbleSizemodifier.AsFloat);

                // Once the tween has just finished, the circle stays visible only if the bubble is
                // active.
                if (!localSlomotionCircle.ScaleTween.IsRunning())
                    localSlomotionCircle.Circle.SetActive(slomotionCircle->IsActive);
            }
        }

        var bulletRippleIterator = f.GetAllBulletRipples();
        var currentTime = f.Global->Time.Time;

        while (bulletRippleIterator.Next())
        {
            var bulletRipple = bulletRippleIterator.Current;
            var component = (Component)localComponents.GetLocalBulletRipple(bulletRipple->EntityRef).Renderer;

            // Ripples travel in a straight line from their start; at relative velocity 10 and 0.5
            // s elapsed they are 5 units along their direction, with scale read from a curve over
            // the same elapsed time.
            var timeSinceStart = currentTime - bulletRipple->Fields.SpawnTime;

            var direction = FPMathUtil.DirectionFromRadAngle(bulletRipple->Fields.MovementDirection);
            var position = bulletRipple->Fields.StartPosition + direction * bulletSettings.RelativeVelocity * timeSinceStart;

            component.transform.position = FPMathUtils.ToUnityVector3(position);
            component.transform.SetLocalScale(bulletSettings.RippleSizeOverTime.Evaluate(timeSinceStart).AsFloat);
        }
    }

    public static void ApplyTimeScales(Frame f, LocalComponents localComponents)
    {
        ApplySoundTimeScales(f, localComponents);
        ApplyParticleTimeScales(f, localComponents);
    }

    public static unsafe void ApplySoundTimeScales(Frame f, LocalComponents localComponents)
    {
        var effectIterator = f.GetAllSlowmotionSoundEffects();

        while (effectIterator.Next())
        {
            var effect   = effectIterator.Current;
            var instance = localComponents.GetLocalSoundEffect(effect->EntityRef);
            // Pitch follows the effect's simulated time scale, so a default of 1.2 at scale 0.5
            // gives 0.6.
            instance.Source.pitch = instance.DefaultPitch * effect->LocalTime.Scale.AsFloat;
        }
    }

    public static unsafe void ApplyParticleTimeScales(Frame f, LocalComponents localComponents)
    {
        var effectIterator = f.GetAllSlowmotionParticleEffects();

        while (effectIterator.Next())
        {
            var effect      = effectIterator.Current;
            var instance    = localComponents.GetLocalParticleEffect(effect->EntityRef);
            var systems     = instance.Systems.Systems;
            var timeScale   = effect->LocalTime.Scale.AsFloat;

            for (var systemIndex = 0; systemIndex < systems.Length; systemIndex++)
            {
                // main is a struct, but its setters write through to the particle system, so
                // assigning on the copy takes effect.
                var main      = systems[systemIndex].main;
                main.simulationSpeed      = timeScale;
            }
        }
    }

    public static unsafe void SetLocalTimeScales(Frame f, EntityCollection entities)
    {
        var timeScaleList = entities.LocalTimeScales;

        for (var scaleIndex = 0; scaleIndex < timeScaleList.Count; scaleIndex++)
        {
            var scale = timeScaleList.LocalTimeScales[scaleIndex];

            // Entries tied to a Transform refresh their position; other entries keep their stored
            // position.
            if(scale.Transform != null)
                scale.Position = scale.Transform.position;

            var isInSlomotion = false;
            var slomotionCircleIterator = f.Filters.SlowmotionCircles();
            while (slomotionCircleIterator.Next())
            {
                var slomotionCircle = slomotionCircleIterator.SlowmotionCircle;
                var circlePosition = FPMathUtils.ToUnityVector2(slomotionCircleIterator.Transform2D->Position);
                var sqrDistance = (circlePosition - scale.Position).sqrMagnitude;

                // Squared distances avoid a square root: radius 3 (RadiusSqr 9) contains a point 2
                // away, since 4 ≤ 9. Being inside any one active circle is enough.
                isInSlomotion |= (sqrDistance <= slomotionCircle->RadiusSqr.AsFloat) && slomotionCircle->IsActive;
            }

            scale.Scale = isInSlomotion ? scale.SlomotionTimeScale : scale.DefaultTimeScale;
        }
    }

    public static void UpdateTime(EntityCollection entities, float deltaTime)
    {
        var timeScales = entities.LocalTimeScales;
        for (var i = 0; i < timeScales.Count; ++i)
        {
            var timeScale = timeScales.LocalTimeScales[i];
            // Time advances by the scaled delta, so at scale 0.2 a 0.016 s frame adds 0.0032.
            timeScale.Time += deltaTime * timeScale.Scale;
        }
    }

    public static void ApplyLocalTimeScales(Frame f, EntityCollection entities)
    {
        ApplyLocalSimpleGrassTimeScales(entities);
        ApplyLocalDynamicGrassTimeScales(f, entities);
        ApplyLocalDynamicMaterialScales(entities);
        ApplyLocalAnimationTimeScales(entities);
    }

    public static void ApplyLocalSimpleGrassTimeScales(EntityCollection entities)
    {
        var dataList = entities.SimpleGrasses;

        for (var dataIndex = 0; dataIndex < dataList.Count; dataIndex++)
        {
            var grass        = dataList.SimpleGrasses[dataIndex];
            // The grass list and the time-scale list are parallel and share dataIndex.
            var localTimeScale = dataList.LocalTimeScales[dataIndex];

            // The sway angle is a sine of local time: frequency 0.5, offset 0 and time 1 give
            // sin(π) = 0, and slowed time slows the sway.
            var angle = Mathf.Sin((grass.Offset + localTimeScale.Time) * grass.Frequency * Mathf.PI * 2) * grass.Intensity;

            // The value goes through a property block, so the shared material itself is not
            // modified.
            grass.Properties.SetFloat("_Angle", angle);
            grass.Renderer.SetPropertyBlock(grass.Properties);
        }
    }

    public static unsafe void ApplyLocalDynamicGrassTimeScales(Frame f, EntityCollection entities)
    {
        var settings = Game.Assets.GeneralGrassSettings;

        var playerIterator = f.GetAllPlayers();
        var extraIterCount = 0;
        while (playerIterator.Next())
        {
            // Positions are shifted by CenterToRoot to the player's root point.
            var playerPosition = FPMathUtils.ToUnityVector2(Quantum.Retimed.Systems.PlayerSystem.CenterToRoot + playerIterator.Current->Transform2D.Position);
            _cachedPlayerPositions[extraIterCount++] = playerPosition;
        }
        var playerCount = extraIterCount;


        var dataList = entities.DynamicGrasses;

        for (var dataIndex = 0; dataIndex < dataList.Count; dataIndex++)
        {
            var grass          = dataList.DynamicGrasses[dataIndex];
            var localTimeScale = dataList.LocalTimeScales[dataIndex];

            // Decrease overwrite strength
            grass.OverwriteStrength -= localTimeScale.DeltaTime / settings.RecoverDuration;
            // Strength falls linearly over RecoverDuration and is clamped at 0; 0.1 s of local
            // delta with a 2 s recovery removes 0.05.
            if (grass.OverwriteStrength < 0)
                grass.OverwriteStrength = 0;

            var overWritePlayer  = -1;
            for (int playerIndex = 0; playerIndex < playerCount; playerIndex++)
            {
                // Check if player is in effect range
                var diff = localTimeScale.Position - _cachedPlayerPositions[playerIndex];
                // A player counts when strictly inside the ±range rectangle around the grass, and
                // only the first such player is used.
                if (diff.x < settings.PlayerEffectRangeX && diff.x > -settings.PlayerEffectRangeX && diff.y < settings.PlayerEffectRangeY && diff.y > -settings.PlayerEffectRangeY)
                {
                    overWritePlayer = playerIndex;
                    break;
                }
            }

            // Calculate overwrite
            if (overWritePlayer != -1)
            {
                var xOffset = _cachedPlayerPositions[overWritePlayer].x - localTimeScale.Position.x;
                // The horizontal offset is normalized to the range, so a player 1 unit to the
                // right with range 2 gives 0.5.
                xOffset /= settings.PlayerEffectRangeX;

                var yOffset = _cachedPlayerPositions[overWritePlayer].y - localTimeScale.Position.y;
                if (yOffset < 0) // Player height should only effect grass below him
                {
                    yOffset /= settings.PlayerEffectRangeY;

                    if (xOffset > 0 && xOffset < yOffset)
                        xOffset = yOffset;
                    else if (xOffset < 0 && -xOffset < yOffset)
                        xOffset = -yOffset;
                }
                
                // The curve maps that offset to a push angle, and the angle's magnitude becomes
                // the push strength.
                var overWriteAngle = settings.GrassAngle.Evaluate(xOffset);
                var newStrength = Mathf.Abs(overWriteAngle);
                // Only a stronger push replaces the current one, so the grass holds its strongest
                // recent push and then decays back.
                if (newStrength > grass.OverwriteStrength)
                {
                    grass.OverwriteStrength = newStrength;
                    grass.OverwriteAngle = overWriteAngle * settings.MaxIntensity;
                }
            }

            // Set angle
            var angle = Mathf.Sin((grass.Offset + localTimeScale.Time) * settings.Frequency * Mathf.PI * 2) * settings.Intensity;
            // Blends the idle sway toward the push angle by strength: sway 2, push 10 and strength
            // 0.5 give 6.
            angle = Mathf.Lerp(angle, grass.OverwriteAngle, grass.OverwriteStrength);
            grass.Properties.SetFloat("_Angle", angle);
            grass.Renderer.SetPropertyBlock(grass.Properties);
        }
    }

    public static void ApplyLocalAnimationTimeScales(EntityCollection entities)
    {
        var dataList = entities.TimeScaleAnimations;

        for (var dataIndex = 0; dataIndex < dataList.Count; dataIndex++)
        {
            var animationInstance = dataList.SlomotionAnimations[dataIndex];
            var localTimeScale = dataList.LocalTimeScales[dataIndex];

            var animation = animationInstance.Animation;
            var timeScale = localTimeScale.Scale;
            // Each animation's playback speed is set to its entry's current scale.
            animation.timeScale = timeScale;
        }
    }


    public static void ApplyLocalDynamicMaterialScales(EntityCollection entities)
    {
        var dataList = entities.SlomotionMaterials;

        for (var dataIndex = 0; dataIndex < dataList.Count; dataIndex++)
        {
            var material = dataList.SlomotionMaterials[dataIndex];
            var localTimeScale = dataList.LocalTimeScales[dataIndex];

            // Shaders receive the accumulated local time as _CustomTime, so their animation slows
            // inside slow motion.
            material.Properties.SetFloat("_CustomTime", localTimeScale.Time);
            material.Renderer.SetPropertyBlock(material.Properties);
        }
    }
}
