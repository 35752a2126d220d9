/*
 * Keeps the references of the video-ads panel and drives them. Setup writes the title and passes
 * the item container to the caller's callback so the caller can fill it. The other methods set the
 * token text and show or hide the banner and the item viewport.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The video-ads exchange: the watch banner, the ads token count, the reset timer and the items.</summary>
public class UIVideoAdsCategory : MonoBehaviour
{
    [SerializeField] private Text title;
    [SerializeField] private UIVideoAdsButton adsVideoBanner;
    [SerializeField] private Text adsToken;
    [SerializeField] private Text timerText;
    [SerializeField] private GameObject productViewport;
    [SerializeField] private GameObject container;

    public UIVideoAdsButton GetAdsVideoBanner()
    {
        return this.adsVideoBanner;
    }

    public Text GetTimerText()
    {
        return this.timerText;
    }

    public void Setup(string title, Action<GameObject> onContainer)
    {
        this.title.text = title;
        // A null callback is skipped, which leaves the container untouched.
        onContainer?.Invoke(this.container);
    }

    public void UpdateAdsToken(string value)
    {
        this.adsToken.text = value;
    }

    public void SetActiveAdsBanner(bool active)
    {
        this.adsVideoBanner.gameObject.SetActive(active);
    }

    public void SetActiveProductViewport(bool active)
    {
        this.productViewport.SetActive(active);
    }
}
