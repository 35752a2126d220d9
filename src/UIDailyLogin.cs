using System;
using UnityEngine;

/// <summary>
/// The daily login panel: one slot a day with its reward, the days already logged in stamped.
/// </summary>
public class UIDailyLogin : MonoBehaviour
{
    [SerializeField] private UIDailyLoginSlot[] slots;
    [SerializeField] private ButtonManager helpButton;

    private Action onCleanUp;

    /// <summary>
    /// onCleanUp runs when the panel is set up again or destroyed.
    /// </summary>
    public void Setup(Param param, bool showHelp, Action onClickHelp, Action onCleanUp)
    {
        CleanUp();
        this.onCleanUp = onCleanUp;
        gameObject.SetActive(true);

        for (int i = 0; i < slots.Length; i++)
        {
            bool hasDay = i < param.Rewards.Length;
            slots[i].gameObject.SetActive(hasDay);
            if (hasDay)
            {
                slots[i].Setup(param.Rewards[i], i < param.LoginCount);
            }
        }

        helpButton.gameObject.SetActive(showHelp);
        helpButton.AddAndReplaceListener(onClickHelp);
    }

    public UIDailyLoginSlot GetSlot(int index)
    {
        return index >= 0 && index < slots.Length ? slots[index] : null;
    }

    private void CleanUp()
    {
        onCleanUp?.Invoke();
        onCleanUp = null;
    }

    private void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// Rewards: one a day. LoginCount: the days already logged in (stamped).
    /// </summary>
    public struct Param
    {
        public Mission.MissionReward[] Rewards;
        public int LoginCount;
    }
}
