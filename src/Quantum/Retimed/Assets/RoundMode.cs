/*
 * Byte-sized round modes; RoundSettings serializes them as a single byte.
 */
namespace Quantum.Retimed.Assets {
    public enum RoundMode : byte {
        SingleRound,
        Championship,
        BestOf,
        Story,
        FreeForAll,
        OnlineOnly,
        StoryPreparation,
        ProFeatures
    }
}
