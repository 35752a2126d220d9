/*
 * Shows a promotion's products with a countdown to their reset. Setup stores the callbacks and has
 * to come before UpdateData, because the buy and timer handlers read setupParam when they fire.
 * UpdateData rebuilds the product views and restarts the timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPromotionCategory : MonoBehaviour
{
    [SerializeField] private UIProduct productTemplate;
    [SerializeField] private Transform container;
    [SerializeField] private CountdownTimerUI resetTimer;
    [SerializeField] private Text resetTimerText;
    [SerializeField] private Button infoButton;

    private readonly List<UIProduct> products = new List<UIProduct>();
    private SetupParam setupParam;

    public void Setup(SetupParam param)
    {
        this.setupParam = param;
        // The info button shows only when an onInfo callback is given.
        this.infoButton.gameObject.SetActive(param.onInfo != null);
        this.infoButton.onClick.RemoveAllListeners();
        this.infoButton.onClick.AddListener(() => param.onInfo?.Invoke());
    }

    /// <summary>Shows these products in the given order, and the countdown to the reset time.</summary>
    public void UpdateData(DataParam data)
    {
        // Each buy passes the product's Index, its ProductId twice, and an action the caller can
        // run to mark that view as purchased.
        UIProduct.Rebuild(this.products, this.productTemplate, this.container, data.productParams, (product, productParam) =>
            product.Setup(productParam, () => this.setupParam.onBuyProduct?.Invoke(productParam.Index, productParam.ProductId, productParam.ProductId, () => product.SetPurchased(true))));
        this.UpdateTimer(data.resetTime);
    }

    /// <summary>Counts down to the time; once none is left it shows the empty-time message.</summary>
    public void UpdateTimer(DateTime resetTime)
    {
        // Listeners are cleared first so that repeated UpdateTimer calls don't stack handlers.
        this.resetTimer.OnTimeout.RemoveAllListeners();
        this.resetTimer.OnTimeout.AddListener(() => this.setupParam.onResetTimeExpired?.Invoke());
        this.resetTimer.OnTimeEmpty.RemoveAllListeners();
        // A null emptyTimeMessage shows as an empty string.
        this.resetTimer.OnTimeEmpty.AddListener(() => this.resetTimerText.text = this.setupParam.emptyTimeMessage ?? "");
        this.resetTimer.SetupTimer(CountdownTimerUI.TimerType.Short, resetTime, this.resetTimerText, "", "");
    }

    public struct SetupParam
    {
        public Action onResetTimeExpired;
        public Action<int, string, string, Action> onBuyProduct;
        public Action onInfo;
        public string emptyTimeMessage;
    }

    public struct DataParam
    {
        public DateTime resetTime;
        public UIProduct.Param[] productParams;
    }
}
