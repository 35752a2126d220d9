using System;
using UnityEngine;

public class DialogBuilder
{
    private readonly ResourceLoader resourceLoader;

    public DialogBuilder(ResourceLoader resourceLoader)
    {
        this.resourceLoader = resourceLoader;
    }

    /// <summary>
    /// An error the game can't go on from: the dialog has no close button, and its button runs retry.
    /// </summary>
    public void NewFatalErrorDialog(string message, Action retry)
    {
        resourceLoader.LoadAndNewUI("FatalErrorDialog", ui => ui.GetComponent<UITextContent>().Setup("เกิดข้อผิดพลาด", message, "ลองอีกครั้ง", retry, true));
    }

    /// <summary>What the no-ads offer gives, as a plain text dialog.</summary>
    public void NewNoAdsNoticeDialog()
    {
        resourceLoader.LoadAndNewUI("NoAdsNoticeDialog", ui => ui.GetComponent<UITextContent>().Setup("ไม่มีโฆษณา", "ซื้อแพ็กเกจนี้แล้ว อ่านเรื่องได้โดยไม่มีโฆษณาคั่นตามจำนวนวันของแพ็กเกจ", "ตกลง"));
    }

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

    /// <summary>
    /// The checkpoint dialog, one entry per param.checkpointParam.
    /// </summary>
    public void NewResetCheckpointDialog(UIResetCheckpoint.Param param)
    {
        resourceLoader.LoadAndNewUI("ResetCheckpointDialog", ui => ui.GetComponent<UIResetCheckpoint>().Setup(param));
    }

    /// <summary>
    /// Asks to confirm a purchase in currency; onConfirm or onCancel runs as the player answers.
    /// </summary>
    public void NewConfirmPurchaseWithCurrencyDialog(string title, string message, Action onConfirm, Action onCancel, string confirmText, GameType.CurrencyType currency)
    {
        resourceLoader.LoadAndNewUI("ConfirmPurchaseWithCurrencyDialog", ui => ui.GetComponent<UIConfirmPurchaseWithCurrency>().Setup(title, message, onConfirm, onCancel, confirmText, currency));
    }

    /// <summary>
    /// The privacy policy the player agrees to at login.
    /// </summary>
    public void NewPolicyDialog()
    {
        resourceLoader.LoadAndNewUI("PolicyDialog", ui => ui.GetComponent<UITextContent>().Setup("นโยบายความเป็นส่วนตัว", "เมื่อเข้าสู่ระบบ ถือว่าท่านยอมรับนโยบายความเป็นส่วนตัวและเงื่อนไขการใช้งาน", "ยอมรับ", null, true));
    }

    public void NewNoticeDialog(string message)
    {
        resourceLoader.LoadAndNewUI("NoticeDialog", ui => ui.GetComponent<UITextContent>().Setup("แจ้งเตือน", message, "ตกลง"));
    }

    /// <summary>
    /// Asks whether to leave the game; its button quits.
    /// </summary>
    public void NewQuitGameDialog()
    {
        resourceLoader.LoadAndNewUI("NoticeDialog", ui => ui.GetComponent<UITextContent>().Setup("ออกจากเกม", "ต้องการออกจากเกมหรือไม่", "ออก", Application.Quit));
    }
}
