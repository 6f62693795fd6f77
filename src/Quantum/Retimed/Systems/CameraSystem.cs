/*
 * Moves the camera toward a target that frames every alive player, or only the first alive one
 * found when following the first player. The target is the center of the players' bounding box.
 * Its orthographic size covers half the box's height, or half its width divided by the aspect
 * ratio, each plus the margin, and never goes below the default size. Position and size then
 * follow a critically damped spring with damping 2 * sqrt(stiffness), integrated one step per call
 * with velocity updated before position.
 */
using Photon.Deterministic;

namespace Quantum.Retimed.Systems {
    using Quantum.Retimed.Assets;

    public static unsafe class CameraSystem {
        public static void UpdateCameraPositionAndVelocity(Frame f, CameraMovement* cameraMovement, bool followFirstPlayer, FP deltaTime) {
            CameraSetting setting = GameSettings.Instance.DefaultCameraSetting;
            CameraPosition defaultPosition = cameraMovement->DefaultPosition.CameraPosition;
            CameraPosition target = defaultPosition;

            bool found = false;
            FPVector2 min = default, max = default;
            PlayerIterator it = f.GetAllPlayers();
            while (it.Next()) {
                Player* player = it.Current;
                if (player->PlayerDeath.State != DeathState.Alive) {
                    continue;
                }
                FPVector2 position = player->Transform2D.Position;
                if (!found) {
                    min = max = position;
                    found = true;
                    if (followFirstPlayer) {
                        break;
                    }
                    continue;
                }
                min = new FPVector2(FPMath.Min(min.X, position.X), FPMath.Min(min.Y, position.Y));
                max = new FPVector2(FPMath.Max(max.X, position.X), FPMath.Max(max.Y, position.Y));
            }

            // Example: players at (-4,0) and (4,2) with margin 3 and aspect 16/9 give center
            // (0,1), a height size of 4 and a width size of 7 / 1.78 ≈ 3.94, so the size is 4
            // unless the default is larger. With no alive player the target stays the default.
            if (found) {
                target.Position = (min + max) / 2;
                FP sizeForHeight = (max.Y - min.Y) / 2 + setting.Margin;
                FP sizeForWidth = ((max.X - min.X) / 2 + setting.Margin) / setting.AspectRatio;
                target.OrthographicSize = FPMath.Max(defaultPosition.OrthographicSize, FPMath.Max(sizeForHeight, sizeForWidth));
            }

            // Clamping the step bounds the velocity change that any single call can apply.
            if (deltaTime > FP._0_10) {
                deltaTime = FP._0_10;
            }
            CameraPosition current = cameraMovement->CurrentPosition.CameraPosition;
            FP damping = 2 * FPMath.Sqrt(setting.Stiffness);
            FPVector2 acceleration = (target.Position - current.Position) * setting.Stiffness - cameraMovement->Velocity * damping;
            cameraMovement->Velocity = cameraMovement->Velocity + acceleration * deltaTime;
            FP sizeAcceleration = (target.OrthographicSize - current.OrthographicSize) * setting.Stiffness - cameraMovement->SizeVelocity * damping;
            cameraMovement->SizeVelocity = cameraMovement->SizeVelocity + sizeAcceleration * deltaTime;

            current.Position = current.Position + cameraMovement->Velocity * deltaTime;
            current.OrthographicSize = current.OrthographicSize + cameraMovement->SizeVelocity * deltaTime;
            cameraMovement->CurrentPosition.CameraPosition = current;
        }
    }
}
