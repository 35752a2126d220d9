using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Holds either a task list or an operation handle; the loading scene runs the task list when there
/// is one, else waits on the handle, showing its progress when UseProgressBar is set.
/// </summary>
public class SceneLoadingState : ISceneState
{
    public System.Action Callback { get; }
    public ILoadingTask[] LoadingTasks { get; }
    public AsyncOperationHandle OperationHandle { get; }
    public bool UseProgressBar { get; }

    public SceneLoadingState(System.Action callback, params ILoadingTask[] loadingTasks)
    {
        Callback = callback;
        LoadingTasks = loadingTasks;
    }

    public SceneLoadingState(System.Action callback, params LoadingTaskDelegate[] loadingTasks)
    {
        Callback = callback;
        // Each delegate is wrapped in its own task, keeping the order it was given.
        LoadingTasks = System.Linq.Enumerable.ToList(loadingTasks).ConvertAll(x => LoadingTaskAction.New(x)).ToArray();
    }

    /// <summary>
    /// LoadingTasks stays null here, so this state must not be used down the task path.
    /// </summary>
    public SceneLoadingState(System.Action callback, bool useProgress, AsyncOperationHandle operationHandle)
    {
        Callback = callback;
        OperationHandle = operationHandle;
        UseProgressBar = useProgress;
    }

    void ISceneState.OnCleanup(System.Action callback)
    {
        callback?.Invoke();
    }
}
