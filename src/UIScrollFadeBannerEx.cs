/*
 * Extends the banner fade so that scrolling only takes effect after the user starts a drag, and
 * also fades a set of images and toggles currency groups and a shadow. Collapse is measured by
 * comparing the content's anchored y with the banner height minus the header height. The shadow
 * follows that on scroll, and the currency groups follow the shadow's state on each fade.
 * ResetToDefault shows the shadow, hides the images and shows the currencies and header background
 * without any fade.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScrollFadeBannerEx : UIScrollFadeBanner, IBeginDragHandler
{
    [SerializeField] private ScrollRect scrollRect = null;
    [SerializeField] private Image[] images = null;
    [SerializeField] private CanvasGroup[] currencies = null;
    [SerializeField] private GameObject shadow = null;
    [SerializeField] private RectTransform header = null;
    [SerializeField] private RectTransform content = null;

    private RectTransform bannerRect;
    private float bannerHeight;
    private float headerHeight;
    /// <summary>
    /// Stays false until OnBeginDrag or IsScroll sets it. While it is false, scrollbar and scroll
    /// rect changes are ignored.
    /// </summary>
    private bool isScroll;

    public override void Setup()
    {
        if (shadow != null)
        {
            shadow.SetActive(false);
        }
        
        if (banner != null)
        {
            bannerRect = banner.GetComponent<RectTransform>();
        }

        Fade(1f);

        if (scrollbar != null)
        {
            scrollbar.onValueChanged.RemoveAllListeners();
            scrollbar.onValueChanged.AddListener((float value) =>
            {
                if (!isScroll)
                {
                    return;
                }
                
                if (value > 1)
                {
                    Fade(1f);
                }
                else
                {
                    Fade(Mathf.Pow(value, speed));
                }
            });
        }
        
        scrollRect.onValueChanged.RemoveAllListeners();
        scrollRect.onValueChanged.AddListener((value) =>
        {
            if (isScroll)
            {
                if (shadow != null)
                {
                    shadow.SetActive(IsCollapse());
                }
            }
        });
    }

    protected override void Fade(float alpha)
    {
        if (banner != null)
        {
            banner.alpha = alpha;
            ActiveHeaderBG(IsCollapse());
        }

        foreach (var image in images)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        }
        
        foreach (var currency in currencies)
        {
            if (shadow != null)
            {
                // Currencies read the shadow's current active state, which the scroll rect
                // listener sets, so they appear together with the shadow rather than fading with
                // alpha.
                currency.alpha = shadow.activeSelf ? 1 : 0;
                currency.blocksRaycasts = shadow.activeSelf;
            }
        }
    }

    public void ResetToDefault()
    {
        if (shadow != null)
        {
            shadow.SetActive(true);
        }

        foreach (var image in images)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
        }

        foreach (var currency in currencies)
        {
            currency.alpha = 1;
            currency.blocksRaycasts = true;
        }
        
        ActiveHeaderBG(true);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        IsScroll(true);
    }

    public void IsScroll(bool value)
    {
        isScroll = value;
    }

    /// <summary>
    /// For example, a banner 400 high and a header 100 high give a limit of 300, so content
    /// scrolled to y 320 counts as collapsed and y 250 does not. If any reference is missing, the
    /// method reports not collapsed.
    /// </summary>
    private bool IsCollapse()
    {
        if (content != null && bannerRect != null && header != null)
        {
            bannerHeight = bannerRect.rect.height;
            headerHeight = header.rect.height;
            var limitY = bannerHeight - headerHeight;
            return content.anchoredPosition.y >= limitY;   
        }
        return false;
    }
}
