/*
 * Wraps a LoadingTaskDelegate as an ILoadingTask, so a plain delegate can sit in a task list and
 * receive the MonoBehaviour and completion callback unchanged.
 */
using UnityEngine;

public class LoadingTaskAction : ILoadingTask
{
    public static ILoadingTask New(LoadingTaskDelegate taskDelegate)
    {
        return new LoadingTaskAction(taskDelegate);
    }

    private readonly LoadingTaskDelegate taskDelegate;

    private LoadingTaskAction(LoadingTaskDelegate taskDelegate)
    {
        this.taskDelegate = taskDelegate;
    }

    public void ExecuteTask(MonoBehaviour mono, System.Action completeCallback)
    {
        taskDelegate?.Invoke(mono, completeCallback);
    }
}
