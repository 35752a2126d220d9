using System;
using Dml.UIKit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks to confirm spending a currency: title, message, the confirm button's text beside the
/// currency's icon page, and cancel. Either button closes the dialog after its action.
/// </summary>
public class UIConfirmPurchaseWithCurrency : CloseUIEvent
{
    [SerializeField] private Text title = null;
    [SerializeField] private Text message = null;
    [SerializeField] private Text confirmText = null;
    [SerializeField] private PageSelecter currencySelecter = null;
    [SerializeField] private ButtonManager confirmButton = null;
    [SerializeField] private ButtonManager cancelButton = null;

    public void Setup(string title, string message, Action onConfirm, Action onCancel, string confirmText, GameType.CurrencyType currency)
    {
        this.title.text = title;
        this.message.text = message;
        this.confirmText.text = confirmText;
        // Pages as in CheckpointAddSlot: the currency's value shifted down by one.
        currencySelecter.SetSelectPage(Mathf.Max((int)currency - 1, 0));
        confirmButton.AddAndReplaceListener(() =>
        {
            onConfirm?.Invoke();
            DoClose();
        });
        cancelButton.AddAndReplaceListener(() =>
        {
            onCancel?.Invoke();
            DoClose();
        });
    }
}
