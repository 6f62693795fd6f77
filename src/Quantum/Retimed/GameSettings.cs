/*
 * Global configuration holder with collision layer indices and masks, plus references to each
 * settings section. The static Instance is read directly by AmmunitionSystem, CameraSystem,
 * LevelSelectionSystem, PlayerSystem and WaveSystem. It must be assigned before any of them runs,
 * or they throw NullReferenceException.
 */
namespace Quantum {
    using Quantum.Retimed.Assets;

    public class GameSettings {
        public static GameSettings Instance;

        public int PlayerLayer;
        public int CharacterLayer;
        public int DeadPartLayer;
        public int StaticLevelLayer;
        public int DynamicLevelLayer;
        public int EnemyLayer;

        public int PlayerMask;
        public int LevelMask;
        public int StaticLevelMask;
        public int DynamicLevelMask;
        public int ArrowBlockMask;
        public int CharacterMask;
        public int EnemyMask;

        public PlayerSettings PlayerSettings;
        public CameraSetting DefaultCameraSetting;
        public ModifierSetting Modifier;
        public GeneralBulletSettings GeneralBulletSettings;
        public AmmunitionSettings AmmunitionSettings;
        public CharacterSkinSetting[] CharacterSkinSettings;
        public AnimationSettings AnimationSettings;
        public SoundEffectSettings AudioSettings;
        public ParticleEffectSettings ParticleSettings;
        public EffectRegion DefaultEffectRegion;
        public IcicleSettings IcicleSettings;
        public EnemySpawnSettings EnemySpawnSettings;
        public LevelSettings LevelSettings;
        public UISettings UiSettings;
        public TeamTournamentSettings TeamTournament;
    }
}
