using System;
using Dml.UIKit;
using UnityEngine;

/// <summary>
/// The reward dialog: the reward's icon, a header and the amount, with the diamond or ticket detail
/// when asked. Closing it runs onClosed.
/// </summary>
public class UIRewardReceive : CloseUIEvent
{
    [SerializeField] private PageSelecter rewardIcon;
    [SerializeField] private UITextTMP headerText;
    [SerializeField] private UITextTMP amountText;
    [SerializeField] private GameObject diamondDetail;
    [SerializeField] private GameObject ticketDetail;
    [SerializeField] private ButtonManager closeButton;

    /// <summary>
    /// An empty header keeps the dialog's own; an empty amount hides the amount.
    /// </summary>
    public void Setup(int rewardId, Action onClosed, Config config)
    {
        rewardIcon.SetSelectPage(rewardId);

        if (!string.IsNullOrEmpty(config.header))
        {
            headerText.SetMessage(config.header);
        }

        amountText.SetMessage(config.amount);
        amountText.gameObject.SetActive(!string.IsNullOrEmpty(config.amount));
        diamondDetail.SetActive(config.showDiamondDetail);
        ticketDetail.SetActive(config.showTicketDetail);
        closeButton.AddAndReplaceListener(() => DoClose(onClosed));
    }

    public struct Config
    {
        public bool showDiamondDetail;
        public bool showTicketDetail;
        public bool addToQueue;
        public bool canDouble;
        public string header;
        public string amount;
    }
}
