namespace Quantum.Retimed.Assets {
    public enum LevelMode : byte {
        Default,
        Stage,
        Controller,
        LocalMatch,
        WiFiMatch,
        Online,
        Story,
        Versus,
        ReplayFile,
        Replay
    }
}
