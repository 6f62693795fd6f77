/*
 * Gathers layer indexes, layer masks and references to the settings assets in one
 * ScriptableObject. UnpackAndInit copies them into a new Quantum.GameSettings stored in
 * GameSettings.Instance. Most fields map one to one. Asset fields contribute their Value, the skin
 * setting assets become a new array of their Values, and the default effect region link is wrapped
 * in an EffectRegion. Each asset field read through Value has to be assigned before unpacking.
 */
using System.Linq;
using Quantum;
using Quantum.Retimed;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;
using UnityEngine;

public class GameSettingsScriptableObject : ScriptableObject {
    /// <summary>
    /// Layer indexes, which are single layer numbers, unlike the bitmask LayerMask fields below.
    /// </summary>
    [Header("Layers")]
    [Layer]
    public int PlayerLayer;
    [Layer]
    public int CharacterLayer;
    [Layer]
    public int DeadPartsLayer;
    [Layer]
    public int StaticLevelLayer;
    [Layer]
    public int DynamicLevelLayer;
    [Layer]
    public int EnemyLayer;
    
    [Header("Masks")]
    public LayerMask PlayerMask;
    public LayerMask LevelMask;
    public LayerMask StaticLevelMask;
    public LayerMask DynamicLevelMask;

    public LayerMask ArrowBlockMask;
    public LayerMask CharacterMask;
    public LayerMask EnemyMask;

    
    [Header("General Settings")]
    public EffectRegionSettingLink DefaultEffectRegion;
    public PlayerSettingsAsset PlayerSettings;
    public CameraSettingAsset DefaultCameraSetting;
    public ModifierSettingAsset Modifier;
    public BulletSettingsAsset GeneralBulletSettings;
    public AmmunitionSettingsAsset AmmunitionSettings;
    /// <summary>
    /// Kept in the same order as the character skins list, because ExtractPlayerColliderInfo writes
    /// entry i using skin index i.
    /// </summary>
    public CharacterSkinSettingAsset[] CharacterSkinSettings;
    public AnimationSettingsAsset AnimationSettings;
    public SoundEffectSettingsAsset SoundEffectSettings;
    public ParticleEffectSettingsAsset ParticleSettings;
    public IcicleSettingsAsset IcicleSettings;
    public LevelSettingsAsset LevelSettings;
    public UISettingsAsset UISettings;
    public TeamTournamentSettingsAsset TeamTournament;
    
    [Header("Story Mode")]
    public MissionAsset[] Missions;
    public EnemySpawnSettingsAsset EnemySpawnSettings;

    
    // Converts Unity/C# settings into Quantum settings and stores it into the readonly config access.
    // Call this before a game is started.
    public void UnpackAndInit() {
        // Replaces the whole shared instance. Some names change on the way: DeadPartsLayer becomes
        // DeadPartLayer, SoundEffectSettings becomes AudioSettings, and UISettings becomes
        // UiSettings.
        GameSettings.Instance = new Quantum.GameSettings {
            PlayerLayer = PlayerLayer,
            CharacterLayer = CharacterLayer,
            DeadPartLayer = DeadPartsLayer,
            StaticLevelLayer = StaticLevelLayer,
            DynamicLevelLayer = DynamicLevelLayer,
            EnemyLayer = EnemyLayer,
            PlayerMask = PlayerMask,
            LevelMask = LevelMask,
            StaticLevelMask = StaticLevelMask,
            DynamicLevelMask = DynamicLevelMask,
            ArrowBlockMask = ArrowBlockMask,
            CharacterMask = CharacterMask, 
            EnemyMask = EnemyMask,
            PlayerSettings = PlayerSettings.Value,
            DefaultCameraSetting = DefaultCameraSetting.Value,
            Modifier = Modifier.Value,
            GeneralBulletSettings = GeneralBulletSettings.Value, 
            AmmunitionSettings =  AmmunitionSettings.Value,
            CharacterSkinSettings = CharacterSkinSettings.Select(s => s.Value).ToArray(),
            AnimationSettings = AnimationSettings.Value,
            AudioSettings = SoundEffectSettings.Value,
            ParticleSettings = ParticleSettings.Value,
            DefaultEffectRegion = new Quantum.EffectRegion {
                Setting = DefaultEffectRegion
            },
            IcicleSettings = IcicleSettings.Value,
            EnemySpawnSettings = EnemySpawnSettings.Value,
            LevelSettings = LevelSettings.Value,
            UiSettings = UISettings.Value,
            TeamTournament = TeamTournament.Value
            
        };


    }
}
