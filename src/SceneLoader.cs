using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes with a state: the old state is cleaned up first, and once the new scene has woken the
/// state goes to its ISceneStateReceiver.
/// </summary>
public static class SceneLoader
{
    private static ISceneState currentState;

    public static void LoadScene<T>(string sceneName, T state) where T : ISceneState
    {
        ISceneState oldState = currentState;
        currentState = state;
        System.Action load = () =>
        {
            SceneManager.LoadSceneAsync(sceneName).completed += _ =>
            {
                foreach (var receiver in Object.FindObjectsOfType<MonoBehaviour>().OfType<ISceneStateReceiver<T>>())
                {
                    receiver.OnRecvState(state);
                }
            };
        };

        if (oldState != null)
        {
            oldState.OnCleanup(load);
        }
        else
        {
            load();
        }
    }
}
