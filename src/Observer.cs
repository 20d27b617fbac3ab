/// <summary>
/// Receives the notifications of an Observable it was added to.
/// </summary>
public interface Observer {
    void OnUpdate(Observable o, object arg);
}
