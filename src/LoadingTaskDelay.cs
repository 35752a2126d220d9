/*
 * A loading task that only waits a fixed number of seconds and then reports that it is done.
 */
using System.Collections;
using UnityEngine;

public class LoadingTaskDelay : ILoadingTask
{
    public static ILoadingTask New(float time)
    {
        return new LoadingTaskDelay(time);
    }

    private readonly float time;

    private LoadingTaskDelay(float time)
    {
        this.time = time;
    }

    public void ExecuteTask(MonoBehaviour mono, System.Action completeCallback)
    {
        // The coroutine runs on the caller's MonoBehaviour, so disabling or destroying that object
        // stops the wait and the callback never fires.
        mono.StartCoroutine(Delay(completeCallback));
    }

    public IEnumerator Delay(System.Action callback)
    {
        // WaitForSeconds counts scaled time, so a zero timeScale holds the task.
        yield return new WaitForSeconds(time);
        callback?.Invoke();
    }
}
