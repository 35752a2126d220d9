/*
 * Shows one mission row and sets its button for the mission's state: claimed rows get a blocker
 * and no button, finished ones a claim button, and unfinished ones a button to the story or shop.
 * Time missions count down on the progress text and switch to the claim button when the timer
 * ends.
 */
using System;
using Dml.UIKit;
using UnityEngine;
using UnityEngine.UI;

public class UIRewardPageMissionDetail : MonoBehaviour
{
    [SerializeField] private UITextTMP descText;
    [SerializeField] private UIText progressText;
    [SerializeField] private PageSelecter reward;
    [SerializeField] private UITextTMP rewardAmountText;

    [SerializeField] private ButtonManager button;
    [SerializeField] private UITextTMP buttonText;

    [SerializeField] private GameObject blocker;

    public void Setup(SetupParam param)
    {
        // For a time mission, currentProgress is the remaining time and the mission is complete at
        // zero or below. Other missions count up, e.g. 3 of 5 is not complete and 5 of 5 is.
        bool isComplete = param.isTimeProgress
            ? param.currentProgress <= 0
            : param.currentProgress >= param.maxProgress;

        void Claim()
        {
            // Claim reports the mission id and hides the button; the blocker is left as it is.
            param.claimAction?.Invoke(param.id);
            SetupButton(false);
        }

        void OnTimerEnd()
        {
            NetworkHelper.SendUpdateMissionTimeProgress();
            // The time is up, so an unclaimed mission can be claimed.
            SetupButton(!param.isClaimed, Claim, "รับรางวัล");
        }

        if (descText)
        {
            descText.SetMessage(param.desc);
        }

        if (progressText)
        {
            if (param.isTimeProgress)
            {
                // Calling Setup again on a time mission resets the text's one timer and its
                // listeners.
                if (!progressText.TryGetComponent(out CountdownTimerUI expiredTimer)) expiredTimer = progressText.gameObject.AddComponent<CountdownTimerUI>();
                expiredTimer.OnTimeout.RemoveAllListeners();
                expiredTimer.OnTimeEmpty.RemoveAllListeners();
                DateTime currentTime = DateTime.Now;
                // currentProgress is read as milliseconds, e.g. 90000 ends the timer 90 seconds
                // after Setup.
                DateTime expiredTime = currentTime.AddMilliseconds(param.currentProgress);
                expiredTimer.SetupTimer(CountdownTimerUI.TimerType.Short, expiredTime, progressText, "", "เหลือเวลาอีก");
                expiredTimer.OnTimeout.AddListener(OnTimerEnd);
                expiredTimer.OnTimeEmpty.AddListener(OnTimerEnd);
            }
            else
            {
                progressText.text = $"{param.currentProgress}/{param.maxProgress}";
            }
        }
        
        if (reward)
        {
            // Only the first reward is shown, so reward must hold at least one entry when either
            // of these fields is assigned.
            reward.SetSelectPage(param.reward[0].Id);
        }

        if (rewardAmountText)
        {
            rewardAmountText.SetMessage($"{param.reward[0].Quantity}");
        }

        if (param.isClaimed)
        {
            SetActiveBlocker(true);
            SetupButton(false);
        }
        else
        {
            Action buttonAction = null;
            string buttonTxt = "";
            bool buttonStatus = true;

            // Unfinished missions point to the story or the shop; any other action hides the
            // button, though its label is still set.
            if (!isComplete)
            {
                switch (param.action)
                {
                    case Mission.MissionAction.Story:
                        buttonAction = param.toStoryAction;
                        break;
                    case Mission.MissionAction.Shop:
                        buttonAction = param.toShopAction;
                        break;
                    default:
                        buttonStatus = false;
                        break;
                }

                buttonTxt = "ไป";
            }
            else
            {
                // A finished mission gets Claim, with the same label OnTimerEnd uses.
                buttonAction = Claim;
                buttonTxt = "รับรางวัล";
            }

            SetupButton(buttonStatus, buttonAction, buttonTxt);
        }
    }

    private void SetupButton(bool active, Action action = null, string text = "")
    {
        if (button)
        {
            button.gameObject.SetActive(active);

            // A null action leaves the button's existing listener in place.
            if (action != null)
            {
                button.AddAndReplaceListener(action);
            }
        }

        // An empty text leaves the previous label, as when Claim hides the button.
        if (buttonText && !string.IsNullOrEmpty(text))
        {
            buttonText.SetMessage(text);
        }
    }
    
    private void SetActiveBlocker(bool active)
    {
        if (blocker)
        {
            blocker.SetActive(active);
        }
    }

    public struct SetupParam
    {
        public int id;
        public string desc;
        public long currentProgress;
        public long maxProgress;
        public bool isTimeProgress;
        public Mission.MissionReward[] reward;
        public int rewardPage;
        public int rewardAmount;
        public Mission.MissionAction action;
        public Action toStoryAction;
        public Action toShopAction;
        public bool isClaimed;
        public Action<int> claimAction;
    }
}
