/*
 * Defines the event objects the simulation hands to view-side code. Each sealed class carries its
 * payload in public fields and owns a static OnRaisedFromGame event. Raise passes the instance and
 * the game to whatever handlers are subscribed to that class's event, and does nothing when none
 * are. Frame keeps pending instances in its Events list as EventBase, and the abstract Raise lets
 * them be dispatched without knowing their concrete types.
 */
using System;
using Photon.Deterministic;

namespace Quantum
{
    public abstract class EventBase
    {
        /// <summary>
        /// Each override forwards to its own class's static event, so a handler subscribed to one
        /// event class never receives another class's instances.
        /// </summary>
        public abstract void Raise(IDeterministicGame game);
    }

    public sealed class EventOnPlayerSpawned : EventBase
    {
        /// <summary>
        /// The zero-filled default is PlayerRef.None, so an unassigned player prints as None.
        /// </summary>
        public PlayerRef Player;
        /// <summary>
        /// Static, so handlers are shared by all games in the process and stay attached until
        /// removed. A handler that throws stops the later handlers in the same invocation.
        /// </summary>
        public static event Action<EventOnPlayerSpawned, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventOnPlayerDied : EventBase
    {
        public PlayerRef Player;
        public static event Action<EventOnPlayerDied, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventShowIngameMessage : EventBase
    {
        public EIngameMessage Message;
        public int TeamID;
        public static event Action<EventShowIngameMessage, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventPause : EventBase
    {
        public PauseType Type;
        public static event Action<EventPause, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    /// <summary>
    /// Carries no data; raising the instance is itself the signal.
    /// </summary>
    public sealed class EventOnFrameCalculated : EventBase
    {
        public static event Action<EventOnFrameCalculated, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventIncreaseStat : EventBase
    {
        public PlayerRef Player;
        public StatType Stat;
        public FP Increment;
        public static event Action<EventIncreaseStat, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventSetAchievement : EventBase
    {
        public PlayerRef Player;
        public AchievementType Type;
        public static event Action<EventSetAchievement, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventOnNewChatEntry : EventBase
    {
        public PlayerRef Player;
        public ChatType Type;
        public static event Action<EventOnNewChatEntry, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventOnModifierChanged : EventBase
    {
        public Modifier Modifier;
        public static event Action<EventOnModifierChanged, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventOnGameStateChange : EventBase
    {
        public EGameState NewState;
        public static event Action<EventOnGameStateChange, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    public sealed class EventOnCharacterSelectionConnected : EventBase
    {
        public int RoomID;
        public int PlayerID;
        public PlayerName PlayerName;
        public static event Action<EventOnCharacterSelectionConnected, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }

    /// <summary>
    /// Like EventOnFrameCalculated, it has no payload fields.
    /// </summary>
    public sealed class EventOnCharacterSelelectedFinished : EventBase
    {
        public static event Action<EventOnCharacterSelelectedFinished, IDeterministicGame> OnRaisedFromGame;
        public override void Raise(IDeterministicGame game) => OnRaisedFromGame?.Invoke(this, game);
    }
}
