/*
 * Finds a frame's player by PlayerRef with a linear scan, returning the first match or null.
 */
namespace Quantum.Retimed.Util {
    public static unsafe class FrameUtil {
        public static Player* GetPlayerByPlayerRef(Frame f, PlayerRef player) {
            PlayerIterator it = f.GetAllPlayers();
            while (it.Next()) {
                if (it.Current->Fields.PlayerRef == player) {
                    return it.Current;
                }
            }
            return null;
        }
    }
}
