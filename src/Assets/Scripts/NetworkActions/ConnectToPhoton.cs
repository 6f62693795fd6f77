/*
 * Network action that brings the Photon client to a connected-and-ready state and reports the
 * outcome through State. Start either finishes at once when the client is already ready, or moves
 * to Connecting, subscribes to the connection callbacks and begins a connect if none is open. The
 * caller then polls Update, which also checks readiness directly and unsubscribes once a terminal
 * state is reached; Cancel disconnects a pending attempt. Failure callbacks set Error together
 * with a localization term and the cause as ErrorCode.
 */
using Quantum.Networking;
using UnityEngine;

public class ConnectToPhoton : INetworkAction {
    public enum ConnectToPhotonState {
        Idle,
        Connecting,
        Success,
        Error,
        Canceled,
    }

    /// <summary>
    /// Idle until Start runs; Success, Error and Canceled count as finished.
    /// </summary>
    public ConnectToPhotonState State;

    public bool HasFinishedWithError => State == ConnectToPhotonState.Error;
    public bool HasFinishedSuccessfully => State == ConnectToPhotonState.Success;
    public bool HasFinished => State == ConnectToPhotonState.Success || State == ConnectToPhotonState.Error || State == ConnectToPhotonState.Canceled;
    public string ErrorMessageTerm { get; set; }
    public string ErrorCode { get; set; }
    /// <summary>
    /// Guards against adding or removing the handlers twice.
    /// </summary>
    private bool _callbackRegistered;

    public void Start() {
        ErrorMessageTerm = null;
        ErrorCode        = null;

        if (PhotonNetwork.connectedAndReady) {
            State = ConnectToPhotonState.Success;
            return;
        }

        State = ConnectToPhotonState.Connecting;
        RegisterCallbacks();
        // When already connected but not yet ready, no new connect is issued; the attempt waits
        // for the callback or for Update's readiness check.
        if (!PhotonNetwork.connected) {
            PhotonNetwork.ConnectUsingSettings(QuantumRoom.NETWORK_VERSION);
        }
    }

    private void RegisterCallbacks() {
        if (!_callbackRegistered) {
            PhotonCallbacks.ConnectedToMaster       += OnConnectedToMaster;
            PhotonCallbacks.FailedToConnectToPhoton += OnFailedToConnect;
            PhotonCallbacks.ConnectionFailed        += OnFailedToConnect;
            _callbackRegistered                     =  true;
        }
    }

    private void UnregisterCallbacks() {
        if (_callbackRegistered) {
            PhotonCallbacks.ConnectedToMaster       -= OnConnectedToMaster;
            PhotonCallbacks.FailedToConnectToPhoton -= OnFailedToConnect;
            PhotonCallbacks.ConnectionFailed        -= OnFailedToConnect;
            _callbackRegistered                     =  false;
        }
    }

    public bool Update() {
        // Polling catches readiness even if the ConnectedToMaster callback never fires.
        if (State == ConnectToPhotonState.Connecting && PhotonNetwork.connectedAndReady) {
            State = ConnectToPhotonState.Success;
        }
        bool retValue = HasFinished;
        if (retValue) {
            UnregisterCallbacks();
        }
        return retValue;
    }

    public void Cancel() {
        if (State == ConnectToPhotonState.Connecting) {
            PhotonNetwork.Disconnect();
        }
        State = ConnectToPhotonState.Canceled;
        UnregisterCallbacks();
    }

    private void OnConnectedToMaster() {
        State = ConnectToPhotonState.Success;
    }

    private void OnFailedToConnect(DisconnectCause cause) {
        State            = ConnectToPhotonState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        ErrorCode        = cause.ToString();
        Debug.LogError($"Connect to Photon failed: {cause}");
    }
}
