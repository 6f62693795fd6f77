/*
 * Builds a PlayerStartSetting from a player's entity fields, finding the player by PlayerRef or by
 * its int value.
 */
namespace Quantum.Retimed.Systems {
    using Quantum.Retimed.Assets;

    public static unsafe class InputSystem {
        public static PlayerStartSetting GetLocalInput(Frame f, PlayerRef player) {
            PlayerIterator it = f.GetAllPlayers();
            while (it.Next()) {
                // The first match in iteration order wins.
                if (it.Current->Fields.PlayerRef == player) {
                    return GetLocalInput(f, it.Current);
                }
            }
            // With no matching player, only DeviceIndex is set, to the player number; the other
            // ids are 0 and ID is null.
            return new PlayerStartSetting {DeviceIndex = (int)player};
        }

        public static PlayerStartSetting GetLocalInput(Frame f, int player) {
            PlayerIterator it = f.GetAllPlayers();
            while (it.Next()) {
                if ((int)it.Current->Fields.PlayerRef == player) {
                    return GetLocalInput(f, it.Current);
                }
            }
            return new PlayerStartSetting {DeviceIndex = player};
        }

        /// <summary>
        /// This overload never sets ID, so it stays null.
        /// </summary>
        public static PlayerStartSetting GetLocalInput(Frame f, Player* player) => new PlayerStartSetting {
            DeviceIndex = player->Fields.DeviceIndex,
            TeamID = player->TeamID.ID,
            BaseSkinID = player->PlayerSkin.BaseSkinID,
            SubSkinID = player->PlayerSkin.SubSkinID,
            ColorID = player->PlayerSkin.ColorID
        };
    }
}
