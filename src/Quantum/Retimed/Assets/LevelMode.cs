/*
 * Byte-sized level modes. Default is an alias of Stage, and LocalMatch, WiFiMatch and Controller
 * all equal Versus.
 */
namespace Quantum.Retimed.Assets {
    public enum LevelMode : byte {
        Stage,
        Default = Stage,
        Versus,
        LocalMatch = Versus,
        WiFiMatch = Versus,
        Controller = Versus,
        Online,
        Story,
        ReplayFile,
        Replay
    }
}
