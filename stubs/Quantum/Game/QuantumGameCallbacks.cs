// Stand-in for the Quantum 1.x Unity glue: game callbacks (input polling, view update, game start), Unity-side callbacks, debug draw, gizmos, runtime player and the network communicator.
using System.Collections.Generic;
using Photon.Deterministic;
using UnityEngine;

namespace Quantum
{
    public class QuantumGameCallbacks
    {
        public event System.Func<QuantumGame, int, Tuple<Input, DeterministicInputFlags>> OnPollInput;
        public event System.Action<QuantumGame> OnUpdateView;
        public event System.Action<QuantumGame> OnGameStart;

        private readonly List<System.IDisposable> _disposables = new List<System.IDisposable>();

        public void AddDisposableObject(System.IDisposable disposable) => _disposables.Add(disposable);

        internal Tuple<Input, DeterministicInputFlags> PollInput(QuantumGame game, int player) =>
            OnPollInput != null ? OnPollInput(game, player) : Tuple.Create(default(Input), DeterministicInputFlags.PlayerNotPresent);

        internal void UpdateView(QuantumGame game) => OnUpdateView?.Invoke(game);

        internal void GameStart(QuantumGame game) => OnGameStart?.Invoke(game);

        internal void Dispose()
        {
            foreach (System.IDisposable disposable in _disposables) disposable.Dispose();
            _disposables.Clear();
        }
    }

    public abstract class QuantumCallbacks : MonoBehaviour
    {
        internal static readonly List<QuantumCallbacks> Instances = new List<QuantumCallbacks>();

        protected virtual void OnEnable() => Instances.Add(this);

        protected virtual void OnDisable() => Instances.Remove(this);

        public virtual void OnGameStart(QuantumGame game) { }
    }

    public sealed class QuantumGameCallback_DebugDraw : System.IDisposable
    {
        public QuantumGameCallback_DebugDraw(QuantumGameCallbacks callbacks) { }

        public void Dispose() { }
    }

    public static class QuantumGameGizmos
    {
        /// <summary>
        /// Draws nothing in this stub, unlike the Quantum class, which draws gizmos for the running
        /// game's state.
        /// </summary>
        public static void OnDrawGizmos(QuantumGame game) { }
    }

    public partial class RuntimePlayer
    {
    }

    public class QuantumNetworkCommunicator
    {
        public enum QuitBehaviour
        {
            LeaveRoom,
            LeaveRoomAndBecomeInactive,
            Disconnect,
            None
        }

        public readonly LoadBalancingPeer Peer;
        public readonly QuitBehaviour Quit;

        public QuantumNetworkCommunicator(LoadBalancingPeer peer, QuitBehaviour quitBehaviour)
        {
            Peer = peer;
            Quit = quitBehaviour;
        }
    }
}
