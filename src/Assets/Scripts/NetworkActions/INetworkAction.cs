/// <summary>
/// A network operation advanced by calling Update and stoppable with Cancel, which reports success
/// or an error term and code once finished.
/// </summary>
public interface INetworkAction {
    bool HasFinishedWithError { get; }
    bool HasFinishedSuccessfully { get; }
    bool HasFinished { get; }
    string ErrorMessageTerm { get; set; }
    string ErrorCode { get; set; }
    bool Update();
    void Cancel();
}
