using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class Utility
{
    /// <summary>
    /// A see-through screen on top of every canvas that takes all touches; the caller destroys it.
    /// </summary>
    public static GameObject CreateBlockingScreen()
    {
        var blocker = new GameObject("BlockingScreen");
        var canvas = blocker.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = short.MaxValue;
        blocker.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        return blocker;
    }

    /// <summary>
    /// Scales game time: 1 is normal speed, higher runs delays and fades faster.
    /// </summary>
    public static void SetGameSpeed(float speed)
    {
        Time.timeScale = speed;
    }

    /// <summary>
    /// Image alpha to 1 over the time, then the action.
    /// </summary>
    public static IEnumerator FadeUpImage(Image image, float time, Action done)
    {
        return FadeImage(image, 1f, time, done);
    }

    /// <summary>
    /// Image alpha to 0 over the time, then the action.
    /// </summary>
    public static IEnumerator FadeDownImage(Image image, float time, Action done)
    {
        return FadeImage(image, 0f, time, done);
    }

    private static IEnumerator FadeImage(Image image, float alpha, float time, Action done)
    {
        Color color = image.color;
        float from = color.a;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(from, alpha, t / time);
            image.color = color;
            yield return null;
        }
        color.a = alpha;
        image.color = color;
        done?.Invoke();
    }

    /// <summary>
    /// A full-screen cover over the new scene; its StartFade takes it away.
    /// </summary>
    public static SceneFadeUp NewSceneFadeUp()
    {
        return UnityEngine.Object.Instantiate(Resources.Load<SceneFadeUp>("ISP/Prefabs/SceneFadeUp"));
    }

    /// <summary>
    /// Covers the screen, then runs the action.
    /// </summary>
    public static SceneFadeDown NewSceneFadeDown(Action action)
    {
        var fade = UnityEngine.Object.Instantiate(Resources.Load<SceneFadeDown>("ISP/Prefabs/SceneFadeDown"));
        fade.SetCallback(action);
        return fade;
    }

    private static Action removeQuitGameAction;

    /// <summary>
    /// At the bottom of the back queue: the back key on the first page asks whether to quit.
    /// </summary>
    public static void SetQuitGameAction(DialogBuilder dialogBuilder)
    {
        removeQuitGameAction?.Invoke();
        removeQuitGameAction = AndroidBackButton.AddAction(new AndroidBackButton.BackAction()
        {
            Action = () => dialogBuilder.NewQuitGameDialog(),
            RemoveFromQueue = false
        });
    }

    /// <summary>
    /// Facebook login with the read permissions (null: the public profile); once in, the graph
    /// result with the user's id and names goes to onGraph.
    /// </summary>
    public static void FacebookLogin(IEnumerable<string> permissions, Action onSuccess, Action<string> onError, Action<IGraphResult> onGraph)
    {
        FB.LogInWithReadPermissions(permissions ?? new[] { "public_profile" }, result =>
        {
            if (result.Cancelled)
            {
                onError?.Invoke("Facebook login cancelled");
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                onError?.Invoke(result.Error);
            }
            else
            {
                onSuccess?.Invoke();
                FB.API("/me?fields=id,first_name,middle_name,last_name", HttpMethod.GET, graph => onGraph?.Invoke(graph));
            }
        });
    }
}
