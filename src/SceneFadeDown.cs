/*
 * When the component starts, it runs Utility.FadeUpImage on its image and passes along the
 * callback set beforehand.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneFadeDown : MonoBehaviour
{
    [SerializeField] private float fadeTime = 0.5f;
    [SerializeField] private Image image;

    private Action callback;

    public void SetCallback(Action action)
    {
        callback = action;
    }

    private void Start()
    {
        // The callback is read here, so SetCallback has to be called before Start runs.
        StartCoroutine(Utility.FadeUpImage(image, fadeTime, callback));
    }
}
