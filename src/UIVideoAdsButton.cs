/*
 * Thin setters let a caller update the bonus text, show or hide the timer, and write the timer's
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The watch-ads banner: bonus count, notice badge and the cooldown timer.</summary>
public class UIVideoAdsButton : UIWithNotice
{
    [SerializeField] private Text bonusRemainText;
    [SerializeField] private GameObject timerParent;
    [SerializeField] private Text timerText;

    public void SetBonusRemainText(string text)
    {
        this.bonusRemainText.text = text;
    }

    public void SetActiveTimerParent(bool active)
    {
        this.timerParent.SetActive(active);
    }

    public void SetTimerText(string text)
    {
        this.timerText.text = text;
    }

    /// <summary>
    /// Returns the timer label itself, so a caller can write to it directly rather than through
    /// SetTimerText.
    /// </summary>
    public Text GetTimerText()
    {
        return this.timerText;
    }
}
