/*
 * When StartFade is called, it runs Utility.FadeDownImage on its image, then destroys its own
 * GameObject and calls the stored callback and then the passed one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneFadeUp : MonoBehaviour
{
    [SerializeField] private float fadeTime = 0.5f;
    [SerializeField] private Image image;

    private Action callback;

    public void SetCallback(Action action)
    {
        callback = action;
    }

    public void StartFade(Action callback = null)
    {
        StartCoroutine(Utility.FadeDownImage(image, fadeTime, () =>
        {
            // Unity defers Destroy to the end of the frame, so both callbacks below still run.
            Destroy(gameObject);
            this.callback?.Invoke();
            callback?.Invoke();
        }));
    }
}
