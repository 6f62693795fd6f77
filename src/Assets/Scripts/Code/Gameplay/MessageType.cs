/*
 * Message kinds for text, kicks, starting character selection and gameplay selection updates.
 */
namespace Steam
{
    public enum MessageType
    {
        Text,
        Kick,
        StartCharacterSelection,
        GameplaySelectionUpdate
    }
}
