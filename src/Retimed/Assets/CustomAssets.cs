/*
 * Wraps settings types from Quantum.Retimed.Assets in ScriptableObject subclasses so each can be
 * saved as a Unity asset. Each class only holds its settings in one public Value field and adds no
 * behavior.
 */
using UnityEngine;
using Quantum.Retimed.Assets;

public class MissionAsset : ScriptableObject {
    public Mission Value;
}

public class ModifierSettingAsset : ScriptableObject {
    public ModifierSetting Value;
}

public class ParticleEffectSettingsAsset : ScriptableObject {
    public ParticleEffectSettings Value;
}

public class PlayerSettingsAsset : ScriptableObject {
    public PlayerSettings Value;
}

public class SoundEffectSettingsAsset : ScriptableObject {
    public Quantum.Retimed.Assets.SoundEffectSettings Value;
}

public class TeamTournamentSettingsAsset : ScriptableObject {
    public TeamTournamentSettings Value;
}

public class UISettingsAsset : ScriptableObject {
    public Quantum.Retimed.Assets.UISettings Value;
}
