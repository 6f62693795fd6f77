/*
 * Defines the handle types and the shared entity header for a fixed-slot entity store.
 * ComponentFlags marks a slot's state, EntityRef names a slot by type, index and version, and
 * PlayerRef wraps a zero-based player index. Entity sits at the start of every stored entity. Its
 * static accessors switch on the entity type, cast the header pointer to the concrete entity
 * struct and return a pointer to the requested component inside it, or null when that type has
 * none. Frame uses these handles to find, allocate and filter slots.
 */
using System;
using Photon.Deterministic;

namespace Quantum
{
    /// <summary>
    /// Frame treats a slot with DebugEnabled set and Alloc clear as live. CreateEntity reuses only
    /// slots where both bits are clear, and Destroy clears both.
    /// </summary>
    [Flags]
    public enum ComponentFlags : int
    {
        None = 0,
        DebugEnabled = 1 << 0,
        Alloc = 1 << 1
    }

    /// <summary>
    /// Values count up from zero in declaration order, so inserting a member renumbers every later
    /// one.
    /// </summary>
    public enum ComponentTypes
    {
        Transform2D,
        LocalTime,
        PlayerMovement,
        RaycastMovement,
        Shots,
        PlayerAnimation,
        PlayerSkin,
        PlayerDeath,
        TeamID,
        SlowmotionCircle,
        BulletComponent,
        RespawnableAmmunition,
        LifeSpan,
        Enemy,
        EnemyShooting,
        EnemyTarget,
        DeathTrigger
    }

    /// <summary>
    /// Identifies a slot, not a fixed object. The same Index and Type are reused after Destroy, and
    /// Version tells generations apart, so a reference kept across a destroy stops resolving in
    /// Frame.GetEntity.
    /// </summary>
    public struct EntityRef : IEquatable<EntityRef>
    {
        public int Index;
        /// <summary>
        /// Starts at 0 from Create and is raised by one each time Frame.CreateEntity claims the
        /// slot, so a live entity has a Version above 0.
        /// </summary>
        public int Version;
        public EntityTypes Type;

        /// <summary>
        /// All fields are zero. Allocation raises Version above 0, so GetEntity does not resolve
        /// None to a live entity.
        /// </summary>
        public static readonly EntityRef None = default;

        /// <summary>
        /// Version stays 0 here; Frame's constructor uses this to stamp every empty slot with its
        /// own type and index.
        /// </summary>
        public static EntityRef Create(EntityTypes type, int index) => new EntityRef { Type = type, Index = index };

        public bool Equals(EntityRef other) => Index == other.Index && Version == other.Version && Type == other.Type;
        public override bool Equals(object obj) => obj is EntityRef other && Equals(other);
        /// <summary>
        /// Example: Index 2, Version 1, Type 3 gives (794 ^ 1) * 31 + 3 = 24648. The arithmetic
        /// wraps on overflow in the default unchecked context.
        /// </summary>
        public override int GetHashCode() => (Index * 397 ^ Version) * 31 + (int)Type;
        public static bool operator ==(EntityRef a, EntityRef b) => a.Equals(b);
        public static bool operator !=(EntityRef a, EntityRef b) => !a.Equals(b);
        public override string ToString() => $"{Type}[{Index}:v{Version}]";
    }

    /// <summary>
    /// Stores the index plus one so that the zero-filled default means no player.
    /// </summary>
    public struct PlayerRef : IEquatable<PlayerRef>
    {
        private int _index;

        public static readonly PlayerRef None = default;

        public bool IsValid => _index > 0;

        /// <summary>
        /// Example: PlayerRef p = 2 stores 3, and (int)p gives 2 back. (int)PlayerRef.None gives
        /// -1, which Frame's input and command lookups reject.
        /// </summary>
        public static implicit operator PlayerRef(int index) => new PlayerRef { _index = index + 1 };
        public static explicit operator int(PlayerRef player) => player._index - 1;

        public bool Equals(PlayerRef other) => _index == other._index;
        public override bool Equals(object obj) => obj is PlayerRef other && Equals(other);
        public override int GetHashCode() => _index;
        public static bool operator ==(PlayerRef a, PlayerRef b) => a._index == b._index;
        public static bool operator !=(PlayerRef a, PlayerRef b) => a._index != b._index;
        public override string ToString() => IsValid ? $"Player {_index - 1}" : "None";
    }

    /// <summary>
    /// Header at the start of each concrete entity struct. The static accessors depend on that
    /// layout, since they reinterpret the header pointer as a pointer to the whole entity.
    /// </summary>
    public unsafe struct Entity
    {
        public EntityRef EntityRef;
        public ComponentFlags Flags;

        public EntityTypes Type => EntityRef.Type;
        /// <summary>
        /// True only when DebugEnabled is set and Alloc is clear; every other combination counts as
        /// inactive.
        /// </summary>
        public bool Active => (Flags & (ComponentFlags.DebugEnabled | ComponentFlags.Alloc)) == ComponentFlags.DebugEnabled;

        /// <summary>
        /// Returns null for entity types without a case, so callers must check the result before
        /// dereferencing; the other accessors behave the same way.
        /// </summary>
        public static Enemy* GetEnemy(Entity* e)
        {
            switch (e->Type)
            {
                case EntityTypes.Flyer: return &((Flyer*)e)->Enemy;
                case EntityTypes.Jumper: return &((Jumper*)e)->Enemy;
                case EntityTypes.Bomb: return &((Bomb*)e)->Enemy;
                case EntityTypes.Walker: return &((Walker*)e)->Enemy;
            }
            return null;
        }

        /// <summary>
        /// Covers exactly the four types SlowmotionCircleFilter iterates, so its SlowmotionCircle
        /// pointer is non-null for every entity it yields.
        /// </summary>
        public static SlowmotionCircle* GetSlowmotionCircle(Entity* e)
        {
            switch (e->Type)
            {
                case EntityTypes.Player: return &((Player*)e)->SlowmotionCircle;
                case EntityTypes.Flyer: return &((Flyer*)e)->SlowmotionCircle;
                case EntityTypes.Jumper: return &((Jumper*)e)->SlowmotionCircle;
                case EntityTypes.Walker: return &((Walker*)e)->SlowmotionCircle;
            }
            return null;
        }

        /// <summary>
        /// Flyer, Jumper, Bomb and Walker all have a case, so EnemyFilter's LocalTime pointer is
        /// set for every enemy it yields.
        /// </summary>
        public static LocalTime* GetLocalTime(Entity* e)
        {
            switch (e->Type)
            {
                case EntityTypes.Player: return &((Player*)e)->LocalTime;
                case EntityTypes.Bullet: return &((Bullet*)e)->LocalTime;
                case EntityTypes.DestructionPiece: return &((DestructionPiece*)e)->LocalTime;
                case EntityTypes.SlowmotionSoundEffect: return &((SlowmotionSoundEffect*)e)->LocalTime;
                case EntityTypes.SlowmotionParticleEffect: return &((SlowmotionParticleEffect*)e)->LocalTime;
                case EntityTypes.Icicle: return &((Icicle*)e)->LocalTime;
                case EntityTypes.Flyer: return &((Flyer*)e)->LocalTime;
                case EntityTypes.Jumper: return &((Jumper*)e)->LocalTime;
                case EntityTypes.Bomb: return &((Bomb*)e)->LocalTime;
                case EntityTypes.Walker: return &((Walker*)e)->LocalTime;
                case EntityTypes.EnemySpawner: return &((EnemySpawner*)e)->LocalTime;
            }
            return null;
        }

        /// <summary>
        /// Player, Flyer, Jumper and Walker appear here, so SlowmotionCircleFilter also always gets
        /// a non-null Transform2D.
        /// </summary>
        public static Transform2D* GetTransform2D(Entity* e)
        {
            switch (e->Type)
            {
                case EntityTypes.Player: return &((Player*)e)->Transform2D;
                case EntityTypes.Bullet: return &((Bullet*)e)->Transform2D;
                case EntityTypes.AmmunitionCrate: return &((AmmunitionCrate*)e)->Transform2D;
                case EntityTypes.DestructionPiece: return &((DestructionPiece*)e)->Transform2D;
                case EntityTypes.PlayerHitboxPart: return &((PlayerHitboxPart*)e)->Transform2D;
                case EntityTypes.SlowmotionParticleEffect: return &((SlowmotionParticleEffect*)e)->Transform2D;
                case EntityTypes.Decoil: return &((Decoil*)e)->Transform2D;
                case EntityTypes.Icicle: return &((Icicle*)e)->Transform2D;
                case EntityTypes.Flyer: return &((Flyer*)e)->Transform2D;
                case EntityTypes.Jumper: return &((Jumper*)e)->Transform2D;
                case EntityTypes.Bomb: return &((Bomb*)e)->Transform2D;
                case EntityTypes.Walker: return &((Walker*)e)->Transform2D;
                case EntityTypes.EnemySpawner: return &((EnemySpawner*)e)->Transform2D;
                case EntityTypes.SpecialLevelCollider: return &((SpecialLevelCollider*)e)->Transform2D;
                case EntityTypes.MovingPlatform: return &((MovingPlatform*)e)->Transform2D;
                case EntityTypes.MovingPlatformCollider: return &((MovingPlatformCollider*)e)->Transform2D;
            }
            return null;
        }

        public static FPVector2 GetTransform2DPositionOrDefault(Entity* e)
        {
            Transform2D* t = GetTransform2D(e);
            // Falls back to the zero vector for types without a transform, so a zero result cannot
            // be told apart from an entity standing at the origin.
            return t == null ? default : t->Position;
        }
    }
}
