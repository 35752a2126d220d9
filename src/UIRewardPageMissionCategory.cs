/*
 * Fills a mission category panel: a title, one row per mission cloned from a template under a
 * parent, and a countdown to the category's end. Rows are kept by mission id so
 * UpdateMissionDetail can refresh them later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRewardPageMissionCategory : MonoBehaviour
{
    [SerializeField] private UITextTMP titleText;
    [SerializeField] private UIText remainTimeText;
    [SerializeField] private Transform missionParent;
    [SerializeField] private UIRewardPageMissionDetail missionTemplate;

    [SerializeField] private CountdownTimerUI timer;

    private Dictionary<int, UIRewardPageMissionDetail> details = new();

    public void Setup(SetupParam param)
    {
        if (titleText)
        {
            titleText.SetMessage(param.title);
        }

        if (param.missionParams != null)
        {
            foreach (var v in param.missionParams)
            {
                // Dictionary.Add throws on a repeated id, so ids must be unique and Setup runs
                // once per instance; a missing template or parent stores null.
                details.Add(v.id, CreateMission(v));
            }
        }

        if (timer)
        {
            // remainTime is milliseconds from now, e.g. 3600000 ends the timer an hour after
            // Setup.
            DateTime expiredTime = DateTime.Now.AddMilliseconds(param.remainTime);
            timer.SetupTimer(CountdownTimerUI.TimerType.Full, expiredTime, remainTimeText, "", "เหลือเวลาอีก");
        }
    }

    private UIRewardPageMissionDetail CreateMission(UIRewardPageMissionDetail.SetupParam detail)
    {
        if (!missionTemplate || !missionParent)
        {
            return null;
        }

        UIRewardPageMissionDetail mission =
            UnityEngine.Object.Instantiate(missionTemplate, missionParent);
        mission.Setup(detail);
        return mission;
    }

    public void UpdateMissionDetail(UIRewardPageMissionDetail.SetupParam[] datas)
    {
        foreach (UIRewardPageMissionDetail.SetupParam v in datas)
        {
            if (details.TryGetValue(v.id, out UIRewardPageMissionDetail missionExist))
            {
                missionExist.Setup(v);

                // Claimed rows move to the last sibling position, after every other row.
                if (v.isClaimed)
                {
                    missionExist.transform.SetAsLastSibling();
                }
            }
            else
            {
                // An id not seen before gets a new row at the end.
                details.Add(v.id, CreateMission(v));
            }
        }
    }

    public struct SetupParam
    {
        public string title;
        public UIRewardPageMissionDetail.SetupParam[] missionParams;
        public long remainTime;
        public Action onExpiredTime;
    }
}
