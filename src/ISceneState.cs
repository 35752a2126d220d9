/// <summary>
/// The data a scene is loaded with; SceneLoader cleans the old one up before the next scene loads.
/// </summary>
public interface ISceneState
{
    void OnCleanup(System.Action callback);
}
