/*
 * Drives the "Loading" scene. A static LoadScene stores the fade choices and hands SceneLoader a
 * SceneLoadingState that holds either a task list or an Addressables operation handle. When the
 * state arrives, unused assets are unloaded and the optional fade-in plays. After that, either the
 * tasks run one after another or the handle is awaited. At the end, an optional fade-out is
 * created and the caller's callback runs after it.
 */
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

public class SceneLoading : MonoBehaviour, ISceneStateReceiver<SceneLoadingState>
{
    /// <summary>
    /// Static so the values LoadScene sets before the scene exists are seen by the new instance;
    /// they carry over to later loads until LoadScene sets them again.
    /// </summary>
    private static bool fadeUp = true;
    private static bool fadeDown = true;

    public static void LoadScene(Param param, params ILoadingTask[] loadingTasks)
    {
        SetupSceneParam(param);
        SceneLoader.LoadScene("Loading", new SceneLoadingState(param.Callback, loadingTasks));
    }

    public static void LoadScene(Param param, params LoadingTaskDelegate[] loadingTasks)
    {
        SetupSceneParam(param);
        SceneLoader.LoadScene("Loading", new SceneLoadingState(param.Callback, loadingTasks));
    }

    public static void LoadScene(Param param, bool useProgress, AsyncOperationHandle operationHandle)
    {
        SetupSceneParam(param);
        SceneLoader.LoadScene("Loading", new SceneLoadingState(param.Callback, useProgress, operationHandle));
    }

    private static void SetupSceneParam(Param param)
    {
        fadeUp = param.FadeUp;
        fadeDown = param.FadeDown;
    }

    [SerializeField] private UIWaiting _UIWaiting;
    /// <summary>
    /// Index of the next task to run; it rises by one per task and is never reset in this instance.
    /// </summary>
    private int taskPointer;
    private SceneFadeUp sceneFadeUp;
    private SceneLoadingState state;

    public void OnRecvState(SceneLoadingState state)
    {
        this.state = state;
        SetupScene();
    }

    protected void Awake()
    {
        if (fadeUp)
        {
            sceneFadeUp = Utility.NewSceneFadeUp();
        }
    }

    private void SetupScene()
    {
        // Nothing starts until the asset unload completes; a non-null task list, even an empty
        // one, picks the task path over the handle path.
        Resources.UnloadUnusedAssets().completed += (result) =>
        {
            if (state.LoadingTasks != null)
            {
                if (fadeUp && sceneFadeUp != null)
                {
                    // The fade-in's callback starts the first task, so no task runs until the fade
                    // ends.
                    sceneFadeUp.SetCallback(ExecuteTask);
                    sceneFadeUp.StartFade();
                }
                else
                {
                    ExecuteTask();
                }
            }
            else
            {
                if (fadeUp && sceneFadeUp != null)
                {
                    sceneFadeUp.SetCallback(ExecuteOperation);
                    sceneFadeUp.StartFade();
                }
                else
                {
                    ExecuteOperation();
                }
            }
        };
    }

    private void ExecuteTask()
    {
        //call for update progress manualy
        if (_UIWaiting)
        {
            // Progress is reported before each step, e.g. with 3 tasks it reports 0/3, 1/3 and
            // 2/3, and 3/3 once all are done.
            _UIWaiting.UpdateProgression(taskPointer, state.LoadingTasks.Length);
        }

        if (taskPointer < state.LoadingTasks.Length)
        {
            // The pointer advances before the task runs, and each completion callback re-enters
            // this method for the next one; a task that never calls back stalls the scene.
            var task = state.LoadingTasks[taskPointer++];
            task.ExecuteTask(this, () => 
            {
                ExecuteTask();
            });
        }
        else
        {
            //call when task completed
            if (_UIWaiting)
            {
                _UIWaiting.UpdateLoadingStateMessage("Load completed");
            }

            //waiting for the messages update
            if (fadeDown)
            {
                // The caller's callback waits for the fade-out object's own completion callback.
                Utility.NewSceneFadeDown(() =>
                {
                    state.Callback?.Invoke();
                });
            }
            else
            {
                state.Callback?.Invoke();
            }
        }
    }

    private void ExecuteOperation()
    {
        // The scene finishes on the handle's completion; the progress bar only polls
        // PercentComplete and does not affect it.
        state.OperationHandle.Completed += (oper) =>
        {
            if (fadeDown)
            {
                Utility.NewSceneFadeDown(() =>
                {
                    state.Callback?.Invoke();
                });
            }
            else
            {
                state.Callback?.Invoke();
            }
        };

        if (state.UseProgressBar)
        {
            // _UIWaiting is used without a null check, so it must be assigned whenever
            // UseProgressBar is set.
            _UIWaiting.Setup(() =>
            {
                return state.OperationHandle.PercentComplete;
            });
        }
    }

    public struct Param
    {
        public System.Action Callback;
        public bool FadeUp;
        public bool FadeDown;

        /// <summary>
        /// Both fades default to on, so new Param(cb) fades in and out.
        /// </summary>
        public Param(System.Action callback, bool fadeUp = true, bool fadeDown = true)
        {
            Callback = callback;
            FadeUp = fadeUp;
            FadeDown = fadeDown;
        }
    }
}
