/*
 * Fades a banner's CanvasGroup with a scrollbar's value and shows a header background once the
 * banner is practically invisible.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollFadeBanner : MonoBehaviour
{
    [SerializeField] protected Scrollbar scrollbar = null;
    [SerializeField] protected CanvasGroup banner = null;
    [SerializeField] protected GameObject headerBG = null;
    [SerializeField] protected float speed = 30f;

    public virtual void Setup()
    {
        Fade(1f);

        if (scrollbar != null)
        {
            scrollbar.onValueChanged.RemoveAllListeners();
            scrollbar.onValueChanged.AddListener((float value) =>
            {
                if (value > 1)
                {
                    Fade(1f);
                }
                else
                {
                    // Raising the value to the power of speed makes the fade steep. With speed 30,
                    // 0.9 gives about 0.04 and 0.5 gives under 0.001, which turns the header
                    // background on.
                    Fade(Mathf.Pow(value, speed));
                }
            });
        }
    }   

    protected virtual void Fade(float alpha)
    {
        if (banner != null)
        {
            banner.alpha = alpha;
            ActiveHeaderBG(banner.alpha < 0.001);
        }
    }

    protected void ActiveHeaderBG(bool value)
    {
        if (headerBG != null)
        {
            headerBG.SetActive(value);
        }
    }
}
