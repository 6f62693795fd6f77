/*
 * Per-player start data: device, team, skin, color and an id string.
 */
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    public struct PlayerStartSetting {
        public int DeviceIndex;
        public int TeamID;
        public int BaseSkinID;
        public int SubSkinID;
        public int ColorID;
        public string ID;

        /// <summary>
        /// The same method both writes and reads through ref, so the field order here must stay
        /// identical on both ends.
        /// </summary>
        public void Serialize(BitStream stream) {
            stream.Serialize(ref DeviceIndex);
            stream.Serialize(ref TeamID);
            stream.Serialize(ref BaseSkinID);
            stream.Serialize(ref SubSkinID);
            stream.Serialize(ref ColorID);
            stream.Serialize(ref ID);
        }
    }
}
