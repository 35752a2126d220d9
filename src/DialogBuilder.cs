using System;

public class DialogBuilder
{
    /// <summary>
    /// The reward dialog for rewardId; with addToQueue it waits its turn in UIQueueShow.
    /// </summary>
    public void NewRewardReceive(int rewardId, Action onClosed, UIRewardReceive.Config config)
    {
        resourceLoader.LoadAndNewUI("RewardReceiveDialog", ui =>
        {
            ui.GetComponent<UIRewardReceive>().Setup(rewardId, onClosed, config);
            if (config.addToQueue)
            {
                UIQueueShow.AddToQueue(ui);
            }
        });
    }

    public void NewDailyLoginInfo()
    {
        resourceLoader.LoadAndNewUI("DailyLoginInfoDialog", ui => ui.GetComponent<UITextContent>().Setup("ล็อกอินรายวัน",
            "เข้าเกมทุกวันเพื่อรับรางวัลประจำวัน รีเซ็ตทุกเที่ยงคืน", "ตกลง"));
    }
}
