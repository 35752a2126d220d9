using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The logo fades in, stays a moment and fades out, then OnShowEnd is raised.
/// </summary>
public class UILogo2 : MonoBehaviour
{
    [SerializeField] private Image logo;
    [SerializeField] private float fadeTime = 0.5f;
    [SerializeField] private float showTime = 1f;

    public event Action OnShowEnd;

    public void RunShowLogo()
    {
        StartCoroutine(ShowLogo());
    }

    private IEnumerator ShowLogo()
    {
        yield return Utility.FadeUpImage(logo, fadeTime, null);
        yield return new WaitForSeconds(showTime);
        yield return Utility.FadeDownImage(logo, fadeTime, null);
        OnShowEnd?.Invoke();
    }
}
