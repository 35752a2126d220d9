/// <summary>
/// A behaviour in a scene that takes the state the scene was loaded with.
/// </summary>
public interface ISceneStateReceiver<T>
{
    void OnRecvState(T state);
}
