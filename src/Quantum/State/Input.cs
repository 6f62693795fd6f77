/*
 * Holds each player's per-frame input as two 64-bit words inside the frame's checksummed block.
 */
namespace Quantum
{
    public struct Input
    {
        public ulong GameData;
        public ulong UIData;
    }
}
