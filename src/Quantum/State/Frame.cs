/*
 * Holds one simulation frame in a single zeroed unmanaged block. The block contains an _entities
 * header, the global state, one Input per player, and then the fixed-capacity entity slots that
 * the header is bound to. Entities are created by claiming the first free slot of a type and
 * bumping its version, looked up by EntityRef with a version check, and destroyed by clearing
 * their flags. The two filters walk active slots of a fixed set of types through NextActive and
 * resolve component pointers with Entity's accessors. Dispose or the finalizer releases the block,
 * after which every pointer is null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Photon.Deterministic;

namespace Quantum
{
    public unsafe partial class Frame : IDisposable
    {
        /// <summary>
        /// The constructor casts 0 up to this value to EntityTypes, so it must cover every entity
        /// type with storage for each slot to get its EntityRef.
        /// </summary>
        public const int ENTITY_TYPE_COUNT = 19;

        public _entities* _entities;
        public _globals_* Global;
        public int Number;
        public RuntimeConfig RuntimeConfig;
        public readonly int PlayerCount;
        /// <summary>
        /// Holds EventBase instances so mixed event classes fit in one list and can be raised
        /// through the abstract Raise.
        /// </summary>
        public readonly List<EventBase> Events = new List<EventBase>();

        /// <summary>
        /// Managed array kept outside the unmanaged block, so commands are not covered by
        /// CalculateChecksum.
        /// </summary>
        private readonly DeterministicCommand[] _commands;
        private Input* _inputs;
        private byte* _memory;
        private int _size;

        public int Count => Number;
        public FrameFilters Filters => new FrameFilters(this);

        public Frame(RuntimeConfig runtimeConfig, int playerCount)
        {
            RuntimeConfig = runtimeConfig;
            PlayerCount = playerCount;
            _commands = new DeterministicCommand[playerCount];
            // The layout in order is the _entities header, the globals, playerCount inputs, then
            // TotalSize bytes of entity storage. For example, two players add 32 bytes of inputs,
            // since each Input is two ulongs.
            int size = sizeof(Quantum._entities) + sizeof(_globals_) + sizeof(Input) * playerCount + Quantum._entities.TotalSize;
            _size = size;
            _memory = (byte*)Marshal.AllocHGlobal(size);
            // AllocHGlobal does not zero memory, so the block is cleared here. This makes the
            // globals and inputs start at zero and leaves every slot with all flags clear, and
            // therefore free.
            new Span<byte>(_memory, size).Clear();
            byte* p = _memory;
            _entities = (Quantum._entities*)p;
            p += sizeof(Quantum._entities);
            Global = (_globals_*)p;
            p += sizeof(_globals_);
            _inputs = (Input*)p;
            p += sizeof(Input) * playerCount;
            // Entity storage begins right after the inputs, and Bind must run before any Slot call
            // below.
            _entities->Bind(p);
            for (int t = 0; t < ENTITY_TYPE_COUNT; t++)
            {
                EntityTypes type = (EntityTypes)t;
                for (int i = 0; i < Quantum._entities.Capacity(type); i++)
                {
                    // Stamps each slot once with its own type and index at Version 0, so
                    // CreateEntity can read the previous version from the slot itself.
                    _entities->Slot(type, i)->EntityRef = EntityRef.Create(type, i);
                }
            }
        }

        ~Frame() => Free();

        /// <summary>
        /// Free returns early once the memory is null, so repeated calls release the block only
        /// once. SuppressFinalize skips the finalizer after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Free();
            GC.SuppressFinalize(this);
        }

        private void Free()
        {
            if (_memory == null) return;
            Marshal.FreeHGlobal((IntPtr)_memory);
            _memory = null;
            _entities = null;
            Global = null;
            _inputs = null;
        }

        /// <summary>
        /// A 64-bit FNV-1a hash over every byte after the _entities header, that is the globals,
        /// the inputs and the entity slots. Any change in a stored enum, flag, input word or slot
        /// byte changes the sum.
        /// </summary>
        public ulong CalculateChecksum()
        {
            ulong hash = 14695981039346656037UL;
            for (int i = sizeof(Quantum._entities); i < _size; i++) hash = (hash ^ _memory[i]) * 1099511628211UL;
            return hash;
        }

        public Entity* GetEntity(EntityRef entityRef)
        {
            // Rejects indices outside the type's capacity, so negative or oversized refs return
            // null instead of reading outside the storage.
            if (entityRef.Index < 0 || entityRef.Index >= Quantum._entities.Capacity(entityRef.Type)) return null;
            Entity* e = _entities->Slot(entityRef.Type, entityRef.Index);
            // The version check catches stale refs. If slot 3 was destroyed at Version 2 and
            // reclaimed as Version 3, a ref still holding Version 2 now returns null.
            return e->Active && e->EntityRef.Version == entityRef.Version ? e : null;
        }

        public Entity* CreateEntity(EntityTypes type)
        {
            int capacity = Quantum._entities.Capacity(type);
            for (int i = 0; i < capacity; i++)
            {
                Entity* e = _entities->Slot(type, i);
                // Any set flag bit means the slot is taken, so only fully cleared slots are
                // reused.
                if ((e->Flags & (ComponentFlags.DebugEnabled | ComponentFlags.Alloc)) != 0) continue;
                // Read before the clear below, which would otherwise reset the version to zero.
                int version = e->EntityRef.Version + 1;
                new Span<byte>(e, Quantum._entities.Size(type)).Clear();
                e->EntityRef = new EntityRef { Type = type, Index = i, Version = version };
                e->Flags = ComponentFlags.DebugEnabled;
                return e;
            }
            // Every slot of this type is taken, so the method returns null rather than growing
            // storage.
            return null;
        }

        public bool Destroy(EntityRef entityRef)
        {
            Entity* e = GetEntity(entityRef);
            if (e == null) return false;
            // Clears only the flags; the data and Version stay until CreateEntity reuses the slot.
            // The old ref now fails GetEntity because the slot is inactive.
            e->Flags = ComponentFlags.None;
            return true;
        }

        /// <summary>
        /// Scans in iterator order and returns the first player whose stored PlayerRef matches, or
        /// null.
        /// </summary>
        public Player* GetPlayer(PlayerRef player)
        {
            PlayerIterator it = GetAllPlayers();
            while (it.Next())
            {
                if (it.Current->Fields.PlayerRef == player) return it.Current;
            }
            return null;
        }

        /// <summary>
        /// When several players share the team, the first in iteration order wins; on failure
        /// player is set to null.
        /// </summary>
        public bool TryGetFirstPlayerWithTeamID(int teamID, out Player* player)
        {
            PlayerIterator it = GetAllPlayers();
            while (it.Next())
            {
                if (it.Current->TeamID.ID == teamID)
                {
                    player = it.Current;
                    return true;
                }
            }
            player = null;
            return false;
        }

        public Input* GetPlayerInput(PlayerRef player)
        {
            // The conversion yields -1 for None, so None and any ref at or beyond PlayerCount both
            // give null.
            int index = (int)player;
            return index >= 0 && index < PlayerCount ? _inputs + index : null;
        }

        public DeterministicCommand GetPlayerCommand(PlayerRef player)
        {
            int index = (int)player;
            // Returns null for out-of-range players, and also for a valid player whose command
            // slot was never set.
            return index >= 0 && index < PlayerCount ? _commands[index] : null;
        }

        /// <summary>
        /// Writes without a range check, so the caller must pass a value from 0 to PlayerCount - 1.
        /// </summary>
        internal void SetPlayerInput(int player, Input input) => _inputs[player] = input;

        internal void SetPlayerCommand(int player, DeterministicCommand command) => _commands[player] = command;

        /// <summary>
        /// A resumable cursor over several types. The index is pre-incremented, so callers start it
        /// at -1, and when it passes a type's capacity the type advances and the index resets.
        /// Example: with Types {Player, Flyer} and a Player capacity of 2, it checks Player 0 and
        /// 1, then moves on to Flyer 0. Once type reaches types.Length, every call returns null.
        /// </summary>
        internal Entity* NextActive(EntityTypes[] types, ref int type, ref int index)
        {
            while (type < types.Length)
            {
                if (++index < Quantum._entities.Capacity(types[type]))
                {
                    Entity* e = _entities->Slot(types[type], index);
                    if (e->Active) return e;
                }
                else
                {
                    type++;
                    index = -1;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A new value is built on each Frame.Filters access, and it carries nothing but the frame.
    /// </summary>
    public readonly struct FrameFilters
    {
        private readonly Frame _frame;

        internal FrameFilters(Frame frame) => _frame = frame;

        public SlowmotionCircleFilter SlowmotionCircles() => new SlowmotionCircleFilter(_frame);
        public EnemyFilter Enemies(bool includeCulled = false) => new EnemyFilter(_frame);
    }

    /// <summary>
    /// A mutable struct cursor. Next must be called on a variable, because calling it on a copy
    /// advances only the copy.
    /// </summary>
    public unsafe struct SlowmotionCircleFilter
    {
        private static readonly EntityTypes[] Types = { EntityTypes.Player, EntityTypes.Flyer, EntityTypes.Jumper, EntityTypes.Walker };
        private readonly Frame _frame;
        private int _type, _index;
        public Entity* Current;
        public SlowmotionCircle* SlowmotionCircle;
        public Transform2D* Transform2D;

        internal SlowmotionCircleFilter(Frame frame)
        {
            // Zeroes every field first, as a struct constructor must assign them all, then sets
            // the index to -1 to match NextActive's pre-increment.
            this = default;
            _frame = frame;
            _index = -1;
        }

        /// <summary>
        /// When it returns false, Current is null while SlowmotionCircle and Transform2D still
        /// point at the previous entity.
        /// </summary>
        public bool Next()
        {
            Current = _frame.NextActive(Types, ref _type, ref _index);
            if (Current == null) return false;
            SlowmotionCircle = Entity.GetSlowmotionCircle(Current);
            Transform2D = Entity.GetTransform2D(Current);
            return true;
        }
    }

    /// <summary>
    /// Yields Flyer, Jumper, Bomb and Walker slots in that order, scanning each type by ascending
    /// index.
    /// </summary>
    public unsafe struct EnemyFilter
    {
        private static readonly EntityTypes[] Types = { EntityTypes.Flyer, EntityTypes.Jumper, EntityTypes.Bomb, EntityTypes.Walker };
        private readonly Frame _frame;
        private int _type, _index;
        public Entity* Current;
        public Enemy* Enemy;
        public LocalTime* LocalTime;

        internal EnemyFilter(Frame frame)
        {
            this = default;
            _frame = frame;
            _index = -1;
        }

        public bool Next()
        {
            Current = _frame.NextActive(Types, ref _type, ref _index);
            if (Current == null) return false;
            Enemy = Entity.GetEnemy(Current);
            LocalTime = Entity.GetLocalTime(Current);
            return true;
        }
    }
}
