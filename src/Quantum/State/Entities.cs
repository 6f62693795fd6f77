/*
 * Lays out each kind of simulated entity as a fixed-size struct and keeps each kind in a
 * preallocated pool inside one unmanaged memory block. Every entity struct starts with an Entity
 * header, then its components, then a Fields struct. Because the header comes first, a pointer to
 * any entity can be treated as a pointer to its header. _entities.Bind carves the block into
 * per-type arrays whose lengths match Capacity and TotalSize, and the typed accessors and Slot
 * return pointers into those arrays. The iterators and the Frame helpers walk a pool slot by slot
 * and stop only on slots whose header is active.
 */
using System.Runtime.InteropServices;
using Photon.Deterministic;

namespace Quantum
{
    /// <summary>
    /// Values run from 0 (Player) to 18 (MovingPlatformCollider) in declaration order. Slot,
    /// Capacity and Size switch on them, so a new kind needs a case in each of those, plus a pool
    /// in Bind and a term in TotalSize.
    /// </summary>
    public enum EntityTypes : ushort
    {
        Player,
        Bullet,
        Teleporter,
        AmmunitionCrate,
        DestructionPiece,
        PlayerHitboxPart,
        BulletRipple,
        SlowmotionSoundEffect,
        SlowmotionParticleEffect,
        Decoil,
        Icicle,
        Flyer,
        Jumper,
        Bomb,
        Walker,
        EnemySpawner,
        SpecialLevelCollider,
        MovingPlatform,
        MovingPlatformCollider
    }

    /// <summary>
    /// Sequential layout with Entity declared first puts the header at offset 0. That is what lets
    /// Slot cast a Player pointer to an Entity pointer, so Entity must stay the first field here
    /// and in every other entity struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Player
    {
        public Entity Entity;
        /// <summary>
        /// Components are embedded by value, so each Player slot carries their full size, including
        /// the eight inline ghost positions and times and the 24-char skin name buffer.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public PlayerMovement PlayerMovement; public RaycastMovement RaycastMovement; public Shots Shots; public PlayerAnimation PlayerAnimation; public PlayerSkin PlayerSkin; public PlayerDeath PlayerDeath; public TeamID TeamID; public SlowmotionCircle SlowmotionCircle;
        public PlayerFields Fields;
        /// <summary>
        /// These properties read through the header, so EntityIndex is the index stored in the
        /// EntityRef, not a separate copy kept in the struct.
        /// </summary>
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct PlayerFields
    {
        /// <summary>
        /// Frame.CreatePlayer sets Hash to the Version of the new entity's ref.
        /// </summary>
        public int Hash; public PlayerRef PlayerRef; public int DeviceIndex; public int Score;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Bullet
    {
        public Entity Entity;
        /// <summary>
        /// BulletComponent holds an inline list of up to 12 positions, so every one of the 50
        /// Bullet slots reserves room for all twelve.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public BulletComponent BulletComponent;
        public BulletFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct BulletFields
    {
        public int Hash;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Teleporter
    {
        public Entity Entity;
        /// <summary>
        /// Has no Transform2D of its own. Each of its two portals carries a transform inside
        /// TeleporterFields instead.
        /// </summary>
        public TeleporterFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct AmmunitionCrate
    {
        public Entity Entity;
        /// <summary>
        /// RespawnableAmmunition stores a single FP time alongside the crate's transform.
        /// </summary>
        public Transform2D Transform2D; public RespawnableAmmunition RespawnableAmmunition;
        public AmmunitionCrateFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    /// <summary>
    /// An empty struct still occupies one byte in C#, and sizeof(AmmunitionCrate) includes it.
    /// </summary>
    public struct AmmunitionCrateFields
    {
        
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct DestructionPiece
    {
        public Entity Entity;
        /// <summary>
        /// LocalTime sits next to the transform, so each piece carries its own FP time and scale.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime;
        public DestructionPieceFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct DestructionPieceFields
    {
        /// <summary>
        /// Parent is held as an EntityRef rather than a pointer, so it stores no address into any
        /// pool.
        /// </summary>
        public int Hash; public EntityRef Parent; public int PieceID; public Transform2DOffset RootOffset;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct PlayerHitboxPart
    {
        public Entity Entity;
        /// <summary>
        /// Only a transform besides the header; the link to another entity is in the Fields struct.
        /// </summary>
        public Transform2D Transform2D;
        public PlayerHitboxPartFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct PlayerHitboxPartFields
    {
        /// <summary>
        /// Parent names another entity by EntityRef; BoneIndex is a plain int with no range
        /// enforced here.
        /// </summary>
        public EntityRef Parent; public int BoneIndex;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct BulletRipple
    {
        public Entity Entity;
        /// <summary>
        /// Has no components at all, so all of its per-slot data is in BulletRippleFields.
        /// </summary>
        public BulletRippleFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct BulletRippleFields
    {
        public FP SpawnTime; public FP MovementDirection; public FPVector2 StartPosition;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct SlowmotionSoundEffect
    {
        public Entity Entity;
        /// <summary>
        /// Has no transform; its data is timing plus the sound link in its Fields struct.
        /// </summary>
        public LocalTime LocalTime; public LifeSpan LifeSpan;
        public SlowmotionSoundEffectFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct SlowmotionSoundEffectFields
    {
        public int Hash; public SoundEffectLink SoundEffect;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct SlowmotionParticleEffect
    {
        public Entity Entity;
        /// <summary>
        /// Same timing components as SlowmotionSoundEffect, plus a transform for placement.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public LifeSpan LifeSpan;
        public SlowmotionParticleEffectFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct SlowmotionParticleEffectFields
    {
        public int Hash; public ParticleEffectLink ParticleEffect; public int ColorID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Decoil
    {
        public Entity Entity;
        /// <summary>
        /// LifeSpan gives each slot an FP EndTime alongside its transform.
        /// </summary>
        public Transform2D Transform2D; public LifeSpan LifeSpan;
        public DecoilFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct DecoilFields
    {
        public DecoilEffectLink DecoilEffect;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Icicle
    {
        public Entity Entity;
        /// <summary>
        /// LocalTime plus the state, impact and color data in IcicleFields.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime;
        public IcicleFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct IcicleFields
    {
        public IcicleState State; public bool HitByBullet; public FP ImpactDirection; public FPVector2 ImpactPosition; public int ColorID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Flyer
    {
        public Entity Entity;
        /// <summary>
        /// Embeds the shared Enemy component with shooting, targeting and a slow-motion circle.
        /// Jumper, Bomb and Walker also embed Enemy but combine it with other components.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public Enemy Enemy; public EnemyShooting EnemyShooting; public EnemyTarget EnemyTarget; public SlowmotionCircle SlowmotionCircle;
        public FlyerFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct FlyerFields
    {
        public FPVector2 Velocity; public FP DodgeEndTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Jumper
    {
        public Entity Entity;
        /// <summary>
        /// Enemy and SlowmotionCircle as in Flyer, without shooting or targeting; the jump timing
        /// and positions are in JumperFields.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public Enemy Enemy; public SlowmotionCircle SlowmotionCircle;
        public JumperFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct JumperFields
    {
        public JumperState State; public FP NextStateChange; public FP JumpStartTime; public FP JumpEndTime; public FPVector2 JumpStartPosition; public FPVector2 JumpEndPosition;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Bomb
    {
        public Entity Entity;
        /// <summary>
        /// DeathTrigger wraps a TriggerCircle with an FP radius; EnemySpawner embeds the same
        /// component.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public Enemy Enemy; public DeathTrigger DeathTrigger;
        public BombFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct BombFields
    {
        public FP ExplosionStartTime; public bool Armed;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Walker
    {
        public Entity Entity;
        /// <summary>
        /// Uses RaycastMovement, the same velocity and four-sided collision-flag component that
        /// Player embeds.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public Enemy Enemy; public RaycastMovement RaycastMovement; public SlowmotionCircle SlowmotionCircle;
        public WalkerFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct WalkerFields
    {
        public WalkerState State; public int WalkDirection; public FP ActionStartTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct EnemySpawner
    {
        public Entity Entity;
        /// <summary>
        /// Has no Enemy component of its own; EnemySpawnerFields holds a settings link.
        /// </summary>
        public Transform2D Transform2D; public LocalTime LocalTime; public DeathTrigger DeathTrigger;
        public EnemySpawnerFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct EnemySpawnerFields
    {
        public EnemySettingsLink Settings;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct SpecialLevelCollider
    {
        public Entity Entity;
        public Transform2D Transform2D;
        public SpecialLevelColliderFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    /// <summary>
    /// Empty like AmmunitionCrateFields, so it adds one byte per slot.
    /// </summary>
    public struct SpecialLevelColliderFields
    {
        
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct MovingPlatform
    {
        public Entity Entity;
        /// <summary>
        /// Transform plus an int SettingsIndex in MovingPlatformFields.
        /// </summary>
        public Transform2D Transform2D;
        public MovingPlatformFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct MovingPlatformFields
    {
        public int SettingsIndex;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct MovingPlatformCollider
    {
        public Entity Entity;
        public Transform2D Transform2D;
        public MovingPlatformColliderFields Fields;
        public EntityRef EntityRef => Entity.EntityRef; public ComponentFlags Flags => Entity.Flags; public int EntityIndex => Entity.EntityRef.Index;
    }

    public struct MovingPlatformColliderFields
    {
        /// <summary>
        /// Refers to another entity through an EntityRef rather than a pointer into that entity's
        /// pool.
        /// </summary>
        public EntityRef Platform;
    }

    /// <summary>
    /// Holds one base pointer per entity kind into a shared block. All of them are null until Bind
    /// runs, so every accessor and Slot may only be used after Bind.
    /// </summary>
    public unsafe struct _entities
    {
        /// <summary>
        /// Each of these fields is the first slot of a contiguous array of its kind, Capacity(type)
        /// entries long.
        /// </summary>
        internal Player* _Player;
        internal Bullet* _Bullet;
        internal Teleporter* _Teleporter;
        internal AmmunitionCrate* _AmmunitionCrate;
        internal DestructionPiece* _DestructionPiece;
        internal PlayerHitboxPart* _PlayerHitboxPart;
        internal BulletRipple* _BulletRipple;
        internal SlowmotionSoundEffect* _SlowmotionSoundEffect;
        internal SlowmotionParticleEffect* _SlowmotionParticleEffect;
        internal Decoil* _Decoil;
        internal Icicle* _Icicle;
        internal Flyer* _Flyer;
        internal Jumper* _Jumper;
        internal Bomb* _Bomb;
        internal Walker* _Walker;
        internal EnemySpawner* _EnemySpawner;
        internal SpecialLevelCollider* _SpecialLevelCollider;
        internal MovingPlatform* _MovingPlatform;
        internal MovingPlatformCollider* _MovingPlatformCollider;
        /// <summary>
        /// Pointer arithmetic only: index 3 gives the address 3 * sizeof(Player) bytes past
        /// _Player. Valid indexes are 0..4; any other value yields an address outside the Player
        /// pool.
        /// </summary>
        public Player* Player(int index) => _Player + index;
        /// <summary>
        /// The Bullet pool has 50 slots, so valid indexes run 0..49. The same rule applies to every
        /// accessor below, each bounded by its own Capacity.
        /// </summary>
        public Bullet* Bullet(int index) => _Bullet + index;
        public Teleporter* Teleporter(int index) => _Teleporter + index;
        public AmmunitionCrate* AmmunitionCrate(int index) => _AmmunitionCrate + index;
        public DestructionPiece* DestructionPiece(int index) => _DestructionPiece + index;
        public PlayerHitboxPart* PlayerHitboxPart(int index) => _PlayerHitboxPart + index;
        public BulletRipple* BulletRipple(int index) => _BulletRipple + index;
        public SlowmotionSoundEffect* SlowmotionSoundEffect(int index) => _SlowmotionSoundEffect + index;
        public SlowmotionParticleEffect* SlowmotionParticleEffect(int index) => _SlowmotionParticleEffect + index;
        /// <summary>
        /// Decoil holds 25 slots, so indexes run 0..24; index 25 would already fall on the first
        /// Icicle slot because the pools are contiguous.
        /// </summary>
        public Decoil* Decoil(int index) => _Decoil + index;
        public Icicle* Icicle(int index) => _Icicle + index;
        public Flyer* Flyer(int index) => _Flyer + index;
        public Jumper* Jumper(int index) => _Jumper + index;
        public Bomb* Bomb(int index) => _Bomb + index;
        public Walker* Walker(int index) => _Walker + index;
        public EnemySpawner* EnemySpawner(int index) => _EnemySpawner + index;
        public SpecialLevelCollider* SpecialLevelCollider(int index) => _SpecialLevelCollider + index;
        public MovingPlatform* MovingPlatform(int index) => _MovingPlatform + index;
        public MovingPlatformCollider* MovingPlatformCollider(int index) => _MovingPlatformCollider + index;
        /// <summary>
        /// Returns the slot as its Entity header, which works because each entity struct has Entity
        /// at offset 0. The cast happens after the typed addition, so Slot(Bullet, 2) is two Bullet
        /// sizes past _Bullet, not two bytes. An EntityTypes value with no matching case returns
        /// null.
        /// </summary>
        internal Entity* Slot(EntityTypes type, int index)
        {
            switch (type)
            {
                case EntityTypes.Player: return (Entity*)(_Player + index);
                case EntityTypes.Bullet: return (Entity*)(_Bullet + index);
                case EntityTypes.Teleporter: return (Entity*)(_Teleporter + index);
                case EntityTypes.AmmunitionCrate: return (Entity*)(_AmmunitionCrate + index);
                case EntityTypes.DestructionPiece: return (Entity*)(_DestructionPiece + index);
                case EntityTypes.PlayerHitboxPart: return (Entity*)(_PlayerHitboxPart + index);
                case EntityTypes.BulletRipple: return (Entity*)(_BulletRipple + index);
                case EntityTypes.SlowmotionSoundEffect: return (Entity*)(_SlowmotionSoundEffect + index);
                case EntityTypes.SlowmotionParticleEffect: return (Entity*)(_SlowmotionParticleEffect + index);
                case EntityTypes.Decoil: return (Entity*)(_Decoil + index);
                case EntityTypes.Icicle: return (Entity*)(_Icicle + index);
                case EntityTypes.Flyer: return (Entity*)(_Flyer + index);
                case EntityTypes.Jumper: return (Entity*)(_Jumper + index);
                case EntityTypes.Bomb: return (Entity*)(_Bomb + index);
                case EntityTypes.Walker: return (Entity*)(_Walker + index);
                case EntityTypes.EnemySpawner: return (Entity*)(_EnemySpawner + index);
                case EntityTypes.SpecialLevelCollider: return (Entity*)(_SpecialLevelCollider + index);
                case EntityTypes.MovingPlatform: return (Entity*)(_MovingPlatform + index);
                case EntityTypes.MovingPlatformCollider: return (Entity*)(_MovingPlatformCollider + index);
            }
            return null;
        }

        /// <summary>
        /// Slot counts per kind. These literals must match the multipliers in Bind and TotalSize
        /// and the bounds in each iterator's Next; otherwise layout and iteration disagree. A type
        /// with no case gives 0.
        /// </summary>
        internal static int Capacity(EntityTypes type)
        {
            switch (type)
            {
                case EntityTypes.Player: return 5;
                case EntityTypes.Bullet: return 50;
                case EntityTypes.Teleporter: return 2;
                case EntityTypes.AmmunitionCrate: return 4;
                case EntityTypes.DestructionPiece: return 56;
                case EntityTypes.PlayerHitboxPart: return 56;
                case EntityTypes.BulletRipple: return 50;
                case EntityTypes.SlowmotionSoundEffect: return 120;
                case EntityTypes.SlowmotionParticleEffect: return 60;
                case EntityTypes.Decoil: return 25;
                case EntityTypes.Icicle: return 27;
                case EntityTypes.Flyer: return 10;
                case EntityTypes.Jumper: return 10;
                case EntityTypes.Bomb: return 20;
                case EntityTypes.Walker: return 10;
                case EntityTypes.EnemySpawner: return 9;
                case EntityTypes.SpecialLevelCollider: return 4;
                case EntityTypes.MovingPlatform: return 5;
                case EntityTypes.MovingPlatformCollider: return 10;
            }
            return 0;
        }

        /// <summary>
        /// Byte size of one slot of the given kind, so Capacity(t) * Size(t) is that pool's length
        /// in bytes. A type with no case gives 0.
        /// </summary>
        internal static int Size(EntityTypes type)
        {
            switch (type)
            {
                case EntityTypes.Player: return sizeof(Player);
                case EntityTypes.Bullet: return sizeof(Bullet);
                case EntityTypes.Teleporter: return sizeof(Teleporter);
                case EntityTypes.AmmunitionCrate: return sizeof(AmmunitionCrate);
                case EntityTypes.DestructionPiece: return sizeof(DestructionPiece);
                case EntityTypes.PlayerHitboxPart: return sizeof(PlayerHitboxPart);
                case EntityTypes.BulletRipple: return sizeof(BulletRipple);
                case EntityTypes.SlowmotionSoundEffect: return sizeof(SlowmotionSoundEffect);
                case EntityTypes.SlowmotionParticleEffect: return sizeof(SlowmotionParticleEffect);
                case EntityTypes.Decoil: return sizeof(Decoil);
                case EntityTypes.Icicle: return sizeof(Icicle);
                case EntityTypes.Flyer: return sizeof(Flyer);
                case EntityTypes.Jumper: return sizeof(Jumper);
                case EntityTypes.Bomb: return sizeof(Bomb);
                case EntityTypes.Walker: return sizeof(Walker);
                case EntityTypes.EnemySpawner: return sizeof(EnemySpawner);
                case EntityTypes.SpecialLevelCollider: return sizeof(SpecialLevelCollider);
                case EntityTypes.MovingPlatform: return sizeof(MovingPlatform);
                case EntityTypes.MovingPlatformCollider: return sizeof(MovingPlatformCollider);
            }
            return 0;
        }

        /// <summary>
        /// Assigns the base pointers in enum order, each time advancing memory past the pool just
        /// placed. The block must be at least TotalSize bytes. Calling Bind on another block
        /// repoints every pool without copying any data.
        /// </summary>
        internal void Bind(byte* memory)
        {
            // Player starts at offset 0. Bullet then starts at 5 * sizeof(Player), and Teleporter
            // starts 50 * sizeof(Bullet) bytes after that.
            _Player = (Player*)memory; memory += 5 * sizeof(Player);
            _Bullet = (Bullet*)memory; memory += 50 * sizeof(Bullet);
            _Teleporter = (Teleporter*)memory; memory += 2 * sizeof(Teleporter);
            _AmmunitionCrate = (AmmunitionCrate*)memory; memory += 4 * sizeof(AmmunitionCrate);
            _DestructionPiece = (DestructionPiece*)memory; memory += 56 * sizeof(DestructionPiece);
            _PlayerHitboxPart = (PlayerHitboxPart*)memory; memory += 56 * sizeof(PlayerHitboxPart);
            _BulletRipple = (BulletRipple*)memory; memory += 50 * sizeof(BulletRipple);
            // SlowmotionSoundEffect has the largest pool, 120 slots.
            _SlowmotionSoundEffect = (SlowmotionSoundEffect*)memory; memory += 120 * sizeof(SlowmotionSoundEffect);
            _SlowmotionParticleEffect = (SlowmotionParticleEffect*)memory; memory += 60 * sizeof(SlowmotionParticleEffect);
            _Decoil = (Decoil*)memory; memory += 25 * sizeof(Decoil);
            _Icicle = (Icicle*)memory; memory += 27 * sizeof(Icicle);
            _Flyer = (Flyer*)memory; memory += 10 * sizeof(Flyer);
            _Jumper = (Jumper*)memory; memory += 10 * sizeof(Jumper);
            _Bomb = (Bomb*)memory; memory += 20 * sizeof(Bomb);
            _Walker = (Walker*)memory; memory += 10 * sizeof(Walker);
            _EnemySpawner = (EnemySpawner*)memory; memory += 9 * sizeof(EnemySpawner);
            _SpecialLevelCollider = (SpecialLevelCollider*)memory; memory += 4 * sizeof(SpecialLevelCollider);
            _MovingPlatform = (MovingPlatform*)memory; memory += 5 * sizeof(MovingPlatform);
            // After the last advance, memory points just past the block's used end; the distance
            // covered equals TotalSize because each step adds the same product listed there.
            _MovingPlatformCollider = (MovingPlatformCollider*)memory; memory += 10 * sizeof(MovingPlatformCollider);
        }

        /// <summary>
        /// Sum of Capacity(t) * Size(t) over all 19 kinds, in Bind's order. Pools are packed with
        /// no padding between them, so each offset is simply the running sum of the earlier
        /// products.
        /// </summary>
        internal static int TotalSize => 5 * sizeof(Player) + 50 * sizeof(Bullet) + 2 * sizeof(Teleporter) + 4 * sizeof(AmmunitionCrate) + 56 * sizeof(DestructionPiece) + 56 * sizeof(PlayerHitboxPart) + 50 * sizeof(BulletRipple) + 120 * sizeof(SlowmotionSoundEffect) + 60 * sizeof(SlowmotionParticleEffect) + 25 * sizeof(Decoil) + 27 * sizeof(Icicle) + 10 * sizeof(Flyer) + 10 * sizeof(Jumper) + 20 * sizeof(Bomb) + 10 * sizeof(Walker) + 9 * sizeof(EnemySpawner) + 4 * sizeof(SpecialLevelCollider) + 5 * sizeof(MovingPlatform) + 10 * sizeof(MovingPlatformCollider);
    }

    /// <summary>
    /// Walks the five Player slots in index order and stops on each active one; use it as while
    /// (it.Next()) { var p = it.Current; }. _index starts at -1 so that the first Next checks slot
    /// 0.
    /// </summary>
    public unsafe struct PlayerIterator
    {
        /// <summary>
        /// The base pointer is copied at construction, so an iterator keeps reading the old block
        /// if Bind later repoints the pool.
        /// </summary>
        private readonly Player* _block; private int _index;
        internal PlayerIterator(Player* block) { _block = block; _index = -1; }
        /// <summary>
        /// Meaningful only after Next has returned true. Before the first call it points one slot
        /// before the block, and after Next returns false it points past the end.
        /// </summary>
        public Player* Current => _block + _index;
        /// <summary>
        /// Inactive slots are skipped. With only slot 2 active, the first call returns true with
        /// _index at 2, and the second returns false with _index at 5. Further calls keep raising
        /// _index and keep returning false.
        /// </summary>
        public bool Next() { while (++_index < 5) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Same scheme over the 50 Bullet slots; the bound 50 must equal Capacity(Bullet).
    /// </summary>
    public unsafe struct BulletIterator
    {
        private readonly Bullet* _block; private int _index;
        internal BulletIterator(Bullet* block) { _block = block; _index = -1; }
        public Bullet* Current => _block + _index;
        /// <summary>
        /// Being a struct, the iterator is copied when passed by value, and Next on a copy does not
        /// advance the original.
        /// </summary>
        public bool Next() { while (++_index < 50) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Only two Teleporter slots exist, so a full pass checks indexes 0 and 1 and ends with _index
    /// at 2.
    /// </summary>
    public unsafe struct TeleporterIterator
    {
        private readonly Teleporter* _block; private int _index;
        internal TeleporterIterator(Teleporter* block) { _block = block; _index = -1; }
        public Teleporter* Current => _block + _index;
        public bool Next() { while (++_index < 2) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Four AmmunitionCrate slots; with none active, the first Next returns false at once.
    /// </summary>
    public unsafe struct AmmunitionCrateIterator
    {
        private readonly AmmunitionCrate* _block; private int _index;
        internal AmmunitionCrateIterator(AmmunitionCrate* block) { _block = block; _index = -1; }
        public AmmunitionCrate* Current => _block + _index;
        public bool Next() { while (++_index < 4) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 56, matching the DestructionPiece capacity and Bind multiplier.
    /// </summary>
    public unsafe struct DestructionPieceIterator
    {
        private readonly DestructionPiece* _block; private int _index;
        internal DestructionPieceIterator(DestructionPiece* block) { _block = block; _index = -1; }
        public DestructionPiece* Current => _block + _index;
        public bool Next() { while (++_index < 56) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 50, the BulletRipple capacity; it happens to equal the Bullet pool size, but the
    /// two bounds are separate literals.
    /// </summary>
    public unsafe struct BulletRippleIterator
    {
        private readonly BulletRipple* _block; private int _index;
        internal BulletRippleIterator(BulletRipple* block) { _block = block; _index = -1; }
        public BulletRipple* Current => _block + _index;
        public bool Next() { while (++_index < 50) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Scans up to 120 slots, the largest pool, even when only a few are active.
    /// </summary>
    public unsafe struct SlowmotionSoundEffectIterator
    {
        private readonly SlowmotionSoundEffect* _block; private int _index;
        internal SlowmotionSoundEffectIterator(SlowmotionSoundEffect* block) { _block = block; _index = -1; }
        public SlowmotionSoundEffect* Current => _block + _index;
        public bool Next() { while (++_index < 120) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 60 for SlowmotionParticleEffect.
    /// </summary>
    public unsafe struct SlowmotionParticleEffectIterator
    {
        private readonly SlowmotionParticleEffect* _block; private int _index;
        internal SlowmotionParticleEffectIterator(SlowmotionParticleEffect* block) { _block = block; _index = -1; }
        public SlowmotionParticleEffect* Current => _block + _index;
        public bool Next() { while (++_index < 60) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 25 for Decoil.
    /// </summary>
    public unsafe struct DecoilIterator
    {
        private readonly Decoil* _block; private int _index;
        internal DecoilIterator(Decoil* block) { _block = block; _index = -1; }
        public Decoil* Current => _block + _index;
        public bool Next() { while (++_index < 25) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 27 for Icicle.
    /// </summary>
    public unsafe struct IcicleIterator
    {
        private readonly Icicle* _block; private int _index;
        internal IcicleIterator(Icicle* block) { _block = block; _index = -1; }
        public Icicle* Current => _block + _index;
        public bool Next() { while (++_index < 27) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 10 for Flyer; Jumper and Walker share this count but have their own pools.
    /// </summary>
    public unsafe struct FlyerIterator
    {
        private readonly Flyer* _block; private int _index;
        internal FlyerIterator(Flyer* block) { _block = block; _index = -1; }
        public Flyer* Current => _block + _index;
        public bool Next() { while (++_index < 10) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 10 for Jumper.
    /// </summary>
    public unsafe struct JumperIterator
    {
        private readonly Jumper* _block; private int _index;
        internal JumperIterator(Jumper* block) { _block = block; _index = -1; }
        public Jumper* Current => _block + _index;
        public bool Next() { while (++_index < 10) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 20 for Bomb.
    /// </summary>
    public unsafe struct BombIterator
    {
        private readonly Bomb* _block; private int _index;
        internal BombIterator(Bomb* block) { _block = block; _index = -1; }
        public Bomb* Current => _block + _index;
        public bool Next() { while (++_index < 20) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 10 for Walker.
    /// </summary>
    public unsafe struct WalkerIterator
    {
        private readonly Walker* _block; private int _index;
        internal WalkerIterator(Walker* block) { _block = block; _index = -1; }
        public Walker* Current => _block + _index;
        public bool Next() { while (++_index < 10) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 9 for EnemySpawner.
    /// </summary>
    public unsafe struct EnemySpawnerIterator
    {
        private readonly EnemySpawner* _block; private int _index;
        internal EnemySpawnerIterator(EnemySpawner* block) { _block = block; _index = -1; }
        public EnemySpawner* Current => _block + _index;
        public bool Next() { while (++_index < 9) if (_block[_index].Entity.Active) return true; return false; }
    }

    /// <summary>
    /// Bound of 5 for MovingPlatform; its collider pool of 10 is not walked here.
    /// </summary>
    public unsafe struct MovingPlatformIterator
    {
        private readonly MovingPlatform* _block; private int _index;
        internal MovingPlatformIterator(MovingPlatform* block) { _block = block; _index = -1; }
        public MovingPlatform* Current => _block + _index;
        public bool Next() { while (++_index < 5) if (_block[_index].Entity.Active) return true; return false; }
    }

    public unsafe partial class Frame
    {
        /// <summary>
        /// Starts a PlayerIterator at slot 0 of the Player pool; the loop yields only active slots,
        /// in slot order.
        /// </summary>
        public PlayerIterator GetAllPlayers(bool includeCulled = false) => new PlayerIterator(_entities->Player(0));
        /// <summary>
        /// Checks the ref's type before casting, so a ref of any other kind gives null instead of a
        /// misread pointer. Otherwise the result is whatever GetEntity returns, cast to Player*.
        /// </summary>
        public Player* GetPlayer(EntityRef entityRef) => entityRef.Type == EntityTypes.Player ? (Player*)GetEntity(entityRef) : null;
        /// <summary>
        /// When CreateEntity yields null, null is returned and nothing is written. Otherwise
        /// Fields.Hash is set to the new ref's Version, so a Player created with Version 4 gets
        /// Hash 4.
        /// </summary>
        public Player* CreatePlayer() { var e = (Player*)CreateEntity(EntityTypes.Player); if (e != null) e->Fields.Hash = e->Entity.EntityRef.Version; return e; }
        /// <summary>
        /// Bullets are visited in slot order 0..49, which need not be the order in which they were
        /// created.
        /// </summary>
        public BulletIterator GetAllBullets(bool includeCulled = false) => new BulletIterator(_entities->Bullet(0));
        public TeleporterIterator GetAllTeleporters(bool includeCulled = false) => new TeleporterIterator(_entities->Teleporter(0));
        public AmmunitionCrateIterator GetAllAmmunitionCrates(bool includeCulled = false) => new AmmunitionCrateIterator(_entities->AmmunitionCrate(0));
        /// <summary>
        /// Each call builds a fresh iterator from slot 0, so two loops over the same pool never
        /// share position.
        /// </summary>
        public DestructionPieceIterator GetAllDestructionPieces(bool includeCulled = false) => new DestructionPieceIterator(_entities->DestructionPiece(0));
        public BulletRippleIterator GetAllBulletRipples(bool includeCulled = false) => new BulletRippleIterator(_entities->BulletRipple(0));
        public SlowmotionSoundEffectIterator GetAllSlowmotionSoundEffects(bool includeCulled = false) => new SlowmotionSoundEffectIterator(_entities->SlowmotionSoundEffect(0));
        public SlowmotionParticleEffectIterator GetAllSlowmotionParticleEffects(bool includeCulled = false) => new SlowmotionParticleEffectIterator(_entities->SlowmotionParticleEffect(0));
        public DecoilIterator GetAllDecoils(bool includeCulled = false) => new DecoilIterator(_entities->Decoil(0));
        public IcicleIterator GetAllIcicles(bool includeCulled = false) => new IcicleIterator(_entities->Icicle(0));
        public FlyerIterator GetAllFlyers(bool includeCulled = false) => new FlyerIterator(_entities->Flyer(0));
        public JumperIterator GetAllJumpers(bool includeCulled = false) => new JumperIterator(_entities->Jumper(0));
        public BombIterator GetAllBombs(bool includeCulled = false) => new BombIterator(_entities->Bomb(0));
        public WalkerIterator GetAllWalkers(bool includeCulled = false) => new WalkerIterator(_entities->Walker(0));
        public EnemySpawnerIterator GetAllEnemySpawners(bool includeCulled = false) => new EnemySpawnerIterator(_entities->EnemySpawner(0));
        /// <summary>
        /// Like the other helpers, this only wraps the pool's base pointer, so it relies on Bind
        /// having run for this frame's block.
        /// </summary>
        public MovingPlatformIterator GetAllMovingPlatforms(bool includeCulled = false) => new MovingPlatformIterator(_entities->MovingPlatform(0));
    }
}
