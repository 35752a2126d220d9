using UnityEngine;

/// <summary>
/// One step of the loading scene; it calls completeCallback when done.
/// </summary>
public interface ILoadingTask
{
    void ExecuteTask(MonoBehaviour mono, System.Action completeCallback);
}
