/*
 * A slot that offers another checkpoint slot for a price: it always enables its click and shows
 * the price and a currency page.
 */
using System;
using Dml.UIKit;
using TMPro;
using UnityEngine;

public class CheckpointAddSlot: CheckpointSlot {
    [SerializeField]
    private TMP_Text priceText;

    [SerializeField] private PageSelecter currencySelecter;

    public void Setup(Action onClick, int price, GameType.CurrencyType currency = GameType.CurrencyType.Diamond) {
        base.Setup(onClick, true);

        if (this.priceText) {
            this.priceText.text = price.ToString();
        }

        if (this.currencySelecter) {
            // The page is the currency's enum value minus one, floored at zero: a value of 2 gives
            // page 1, while 0 and 1 both give page 0.
            this.currencySelecter.SetSelectPage(Mathf.Max((int)currency - 1, 0));
        }
    }
}
