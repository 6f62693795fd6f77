/*
 * Declares the plain-data component structs that entity structs embed, using the deterministic
 * library's fixed-point FP and FPVector2 types. Variable-length data is kept inline rather than in
 * managed arrays, either as fixed char buffers or as runs of numbered private fields. Pointer
 * accessors treat a run as a small array by taking the address of its first field and indexing
 * from there. This depends on the fields lying next to each other in declaration order, which is
 * the default sequential layout for C# structs. A returned pointer is meaningful only while the
 * struct stays at the same address.
 */
using Photon.Deterministic;

namespace Quantum
{
    public struct TeamID { public int ID; }

    public struct Shots { public int ShotsLeft; public FP LastShot; }

    public unsafe struct PlayerSkin
    {
        public const int MAX_NAME_LENGTH = 24;
        public int BaseSkinID;
        public int SubSkinID;
        public int ColorID;
        public int NameLength;
        /// <summary>
        /// Inline buffer of MAX_NAME_LENGTH (24) chars stored directly inside the struct, so every
        /// PlayerSkin has the same fixed size.
        /// </summary>
        public fixed char Name[MAX_NAME_LENGTH];
    }

    public struct PlayerDeath { public DeathState State; }

    public struct LifeSpan { public FP EndTime; }

    public struct LocalTime { public FP Time; public FP Scale; }

    public struct PlayerMovement { public MovementMode CurrentMode; public int WallNormal; }

    public struct RaycastCollisionState { public bool Left; public bool Right; public bool Above; public bool Below; }

    public struct RaycastMovement { public FPVector2 Velocity; public RaycastCollisionState CollisionState; }

    public struct CharacterAnimationState { public CharacterAnimationType Type; public FP TrackTime; }

    public unsafe struct PlayerAnimation
    {
        public const int MAX_GHOSTS = 8;
        public CharacterAnimationState Current;
        public CharacterAnimationState Previous;
        public FP MixPercentage;
        public bool Direction;
        public FPVector2 TargetIKPosition;
        public FP TargetAngle;
        public FPVector2 BarrelPosition;
        public FP ArrowDistance;
        public int GhostPositionsSize;
        /// <summary>
        /// These eight fields form an inline block of MAX_GHOSTS entries. GhostPositions returns
        /// the address of the first one, so p[3] reads _ghostPosition3. Indexes must stay within
        /// 0..7; nothing checks them.
        /// </summary>
        private FPVector2 _ghostPosition0, _ghostPosition1, _ghostPosition2, _ghostPosition3, _ghostPosition4, _ghostPosition5, _ghostPosition6, _ghostPosition7;
        private FP _ghostSpawnTime0, _ghostSpawnTime1, _ghostSpawnTime2, _ghostSpawnTime3, _ghostSpawnTime4, _ghostSpawnTime5, _ghostSpawnTime6, _ghostSpawnTime7;

        public FPVector2* GhostPositions()
        {
            // The pointer outlives the fixed block, so it is valid only while this struct is not
            // moved, for example while it sits inside the unmanaged entity block.
            fixed (FPVector2* p = &_ghostPosition0) return p;
        }

        public FP* GhostSpawnTimes()
        {
            // Same scheme over the eight spawn-time fields: p[k] reads _ghostSpawnTimek for k from
            // 0 to 7.
            fixed (FP* p = &_ghostSpawnTime0) return p;
        }
    }

    public struct SlowmotionCircle { public bool IsActive; public FP RadiusSqr; }

    public struct EnemySettingsRef { public int Id; public int ColorID; }

    public struct Enemy { public EnemySettingsRef Settings; public int Health; public FP InvincibleEndTime; public FP StunnEndTime; }

    public struct EnemyShooting { public EnemyShootingState State; public FP LastShot; }

    public struct EnemyTarget { public EntityRef TargetEntity; public FPVector2 TargetPosition; }

    public struct TriggerCircle { public FP Radius; }

    public struct DeathTrigger { public TriggerCircle Trigger; }

    public struct RespawnableAmmunition { public FP PreviouseSpawnTime; }

    public unsafe struct InlineArrayListFPVector2
    {
        public const int CAPACITY = 12;
        public int Count;
        /// <summary>
        /// Room for CAPACITY (12) items. The first Count of them, from _item0 upward, are in use.
        /// </summary>
        private FPVector2 _item0, _item1, _item2, _item3, _item4, _item5, _item6, _item7, _item8, _item9, _item10, _item11;

        public FPVector2 this[int index]
        {
            // Callers must keep index within 0..11. Reading at or above Count returns whatever
            // stale value that slot still holds.
            get { fixed (FPVector2* p = &_item0) return p[index]; }
            set { fixed (FPVector2* p = &_item0) p[index] = value; }
        }

        public void Add(FPVector2 item)
        {
            // Once the list is full, further adds are dropped silently: with Count at 12, Add
            // leaves the list unchanged.
            if (Count < CAPACITY) this[Count++] = item;
        }

        /// <summary>
        /// Only Count is reset. Old items stay in their slots until later adds overwrite them.
        /// </summary>
        public void Clear() => Count = 0;
    }

    public struct BulletComponent { public BulletSettingsLink Settings; public int ColorID; public FPVector2 Velocity; public InlineArrayListFPVector2 Positions; }

    public struct Portal { public Transform2D Transform; }

    public unsafe struct TeleporterFields
    {
        public const int MAX_PORTALS = 2;
        public int PortalsSize;
        private Portal _portal0, _portal1;

        public Portal* Portals(int index)
        {
            // Index 0 selects _portal0 and index 1 selects _portal1. The pointer refers to the
            // stored Portal, so writes through it change this struct in place.
            fixed (Portal* p = &_portal0) return p + index;
        }
    }

    public struct Transform2DOffset { public FPVector2 Position; public FP Rotation; }

    public struct CameraPosition { public FPVector2 Position; public FP OrthographicSize; }

    public struct CameraPositionUnion { public CameraPosition CameraPosition; }

    public struct CameraMovement
    {
        public CameraPositionUnion DefaultPosition;
        public CameraPositionUnion CurrentPosition;
        public FPVector2 Velocity;
        public FP SizeVelocity;

        /// <summary>
        /// Assigning default zeroes every field: both camera positions, Velocity and SizeVelocity.
        /// </summary>
        public void Reset() => this = default;
    }

    public struct EffectRegion { public EffectRegionSettingLink Setting; }

    public struct WalkerTrigger { public FPVector2 Position; public FPVector2 Extents; }

    public struct EnemySpawnLocation { public FPVector2 Position; }

    public struct PlayerName
    {
        public const int MAX_LENGTH = 24;
        public unsafe fixed char Characters[MAX_LENGTH];
        public int Length;

        public unsafe void SetName(string name)
        {
            // A null name gives length 0, and a longer one is cut to its first 24 characters; for
            // a 30-character name, Length becomes 24.
            Length = name == null ? 0 : System.Math.Min(name.Length, MAX_LENGTH);
            // Slots from Length upward keep whatever they held before. GetName never reads them.
            for (int i = 0; i < Length; i++) Characters[i] = name[i];
        }

        public unsafe string GetName()
        {
            // Builds a new string from only the first Length characters of the buffer.
            fixed (char* p = Characters) return new string(p, 0, Length);
        }
    }
}
