/*
 * Defines the deterministic input commands clients send into the simulation: spawning a player
 * with start settings, announcing a connection and changing a choice during character selection,
 * quick chat, pausing, and returning to the selection screens. Each class overrides Serialize. The
 * same BitStream call both writes a field when sending and fills it when receiving, so the order
 * of calls inside each Serialize must be identical on every peer.
 */
using Photon.Deterministic;
using Quantum.Retimed.Assets;

namespace Quantum.Retimed.Commands
{
    public class PlayerSpawnCommand : DeterministicCommand
    {
        public PlayerStartSetting Settings;

        /// <summary>
        /// Serialization is handed entirely to PlayerStartSetting, so the command puts nothing else
        /// on the wire.
        /// </summary>
        public override void Serialize(BitStream stream) => Settings.Serialize(stream);
    }

    public class CharacterSelectionConnectedCommand : DeterministicCommand
    {
        public string PlayerName;
        public int[] PlayerIndices;

        public CharacterSelectionConnectedCommand() { }

        public CharacterSelectionConnectedCommand(string playerName, int[] playerIndices)
        {
            PlayerName = playerName;
            PlayerIndices = playerIndices;
        }

        public override void Serialize(BitStream stream)
        {
            // The name goes before the index array; swapping these two lines would make receivers
            // read the fields in the wrong order.
            stream.Serialize(ref PlayerName);
            stream.Serialize(ref PlayerIndices);
        }
    }

    public class CharacterSelectionChange : DeterministicCommand
    {
        public CharacterSelectionState State;
        public PlayerStartSetting Setting;

        public CharacterSelectionChange() { }

        public CharacterSelectionChange(CharacterSelectionState state, PlayerStartSetting setting)
        {
            State = state;
            Setting = setting;
        }

        public override void Serialize(BitStream stream)
        {
            // Enums travel as one byte: the value is cast down, serialized, then cast back, so on
            // read the received byte becomes State. State values must therefore stay within
            // 0..255.
            byte state = (byte)State;
            stream.Serialize(ref state);
            State = (CharacterSelectionState)state;
            // Setting follows the state byte, so it is read only after State has been restored.
            Setting.Serialize(stream);
        }
    }

    public class QuickChatCommand : DeterministicCommand
    {
        public ChatType Type;

        public QuickChatCommand() { }

        public QuickChatCommand(ChatType type) => Type = type;

        public override void Serialize(BitStream stream)
        {
            // Same one-byte round trip as CharacterSelectionChange, so every ChatType value must
            // fit in 0..255.
            byte type = (byte)Type;
            stream.Serialize(ref type);
            Type = (ChatType)type;
        }
    }

    public class PauseCommand : DeterministicCommand
    {
        public bool Pause;

        public PauseCommand() { }

        public PauseCommand(bool pause) => Pause = pause;

        public override void Serialize(BitStream stream) => stream.Serialize(ref Pause);
    }

    public class GoBackToCharacterSelectionCommand : DeterministicCommand
    {
        /// <summary>
        /// Carries no payload; receiving a command of this type is itself the whole message.
        /// </summary>
        public override void Serialize(BitStream stream) { }
    }

    public class GoBackToLevelSelectionCommand : DeterministicCommand
    {
        public override void Serialize(BitStream stream) { }
    }
}
