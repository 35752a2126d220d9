using System;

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
    public void NewFetalErrorDialog(string message, Action retry)
    {
        resourceLoader.LoadAndNewUI("FatalErrorDialog", ui => ui.GetComponent<UITextContent>().Setup("เกิดข้อผิดพลาด", message, "ลองอีกครั้ง", retry, true));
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
}
