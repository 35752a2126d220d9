using System.Collections;
using Dml.UIKit;
using UnityEngine;

/// <summary>
/// One day of the daily login: the reward's icon page and amount, and the stamp once logged in.
/// </summary>
public class UIDailyLoginSlot : MonoBehaviour
{
    [SerializeField] private PageSelecter rewardIcon;
    [SerializeField] private UITextTMP amountText;
    [SerializeField] private GameObject stamp;

    public void Setup(Mission.MissionReward reward, bool stamped)
    {
        rewardIcon.SetSelectPage(reward.Id);
        amountText.SetMessage($"{reward.Quantity}");
        stamp.SetActive(stamped);
    }

    /// <summary>
    /// Marks the day as logged in, after delay seconds.
    /// </summary>
    public void Stamp(float delay)
    {
        StartCoroutine(StampAfter(delay));
    }

    private IEnumerator StampAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        stamp.SetActive(true);
    }
}
