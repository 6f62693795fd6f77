/*
 * Asset holding a level's default camera position.
 */
namespace Quantum.Retimed.Assets {
    public class LevelData : AssetObject {
        public CameraPosition DefaultPosition;
    }
}
