/*
 * Setup wires a shop view to its data model and the store. A change to the model and the arrival
 * of product details both trigger Redraw, which rebuilds the product views from the items and the
 * latest details. The store's ready flag is forwarded through UpdateIAPStatus, and each view's buy
 * button raises onBuyProduct with the shop id and the store product id. OnDestroy undoes the
 * binding and the subscription that Setup made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dml.IAPAsync;
using Dml.UIKit;
using UnityEngine;

/// <summary>
/// A product category's items: one product view per item of the bound model, priced from the store.
/// Buying and the store's ready state go out through the hooks Setup takes.
/// </summary>
public class ShopDataView : MonoBehaviour
{
    private readonly List<UIProduct> products = new List<UIProduct>();
    /// <summary>
    /// Empty until the store answers, so the first draws show N/A prices.
    /// </summary>
    private Dictionary<string, ProductData> details = new Dictionary<string, ProductData>();
    private BindDataModel<ShopData> model;
    private UIProduct productTemplate;
    private RemoteIAP iap;
    private event Action<string, string> onBuyProduct;
    private event Action<bool> onUpdateIAPStatus;

    public void Setup(BindDataModel<ShopData> model, GameObject productTemplate, RemoteIAP iap, Action<string, string> onBuyProduct, Action<bool> onUpdateIAPStatus)
    {
        this.model = model;
        this.productTemplate = productTemplate.GetComponent<UIProduct>();
        this.iap = iap;
        this.onBuyProduct += onBuyProduct;
        this.onUpdateIAPStatus += onUpdateIAPStatus;
        this.model.Bind(this.Redraw);
        this.iap.IsReady.Subscribe(this.UpdateIAPStatus);
        // Details arrive later through this callback; they replace the whole map and force a
        // redraw with the model's current items.
        this.iap.RequestManyProductDetails(this.model.Items.Select(data => data.ProductId).ToList(), details =>
        {
            this.details = details;
            this.Redraw(this.model.Items);
        });
    }

    public void UnsubscribeOnBuyProduct(Action<string, string> action)
    {
        this.onBuyProduct -= action;
    }

    public void UnsubscribeOnUpdateIAPStatus(Action<bool> action)
    {
        this.onUpdateIAPStatus -= action;
    }

    private void UpdateIAPStatus(bool ready)
    {
        this.onUpdateIAPStatus?.Invoke(ready);
    }

    private void Redraw(IReadOnlyList<ShopData> items)
    {
        // A destroyed Unity component compares equal to null, so a late redraw, such as the
        // details arriving after the view is gone, does nothing.
        if (!this)
        {
            return;
        }
        UIProduct.Rebuild(this.products, this.productTemplate, this.transform, items, (product, item) =>
        {
            // A product the store did not describe leaves detail null, giving price N/A, amount 0
            // and no currency or description.
            this.details.TryGetValue(item.ProductId, out var detail);
            product.Setup(new UIProduct.Param
            {
                ProductId = item.ProductId,
                Price = detail?.Price ?? "N/A",
                PriceAmount = detail?.PriceAmount ?? 0,
                Currency = detail?.CurrencyCode,
                Desc = detail?.Description,
                Quantity = item.Quantity,
                LoadProduct = item.LoadProduct
            }, () => this.onBuyProduct?.Invoke(item.Id, item.ProductId), item.IapStatus);
        });
    }

    protected void OnDestroy()
    {
        // The model is null only when Setup never ran, and then nothing was bound or subscribed.
        if (this.model != null)
        {
            this.model.Unbind(this.Redraw);
            this.iap.IsReady.Unsubscribe(this.UpdateIAPStatus);
        }
    }

    /// <summary>One item on sale: the shop's id, the store's product id, what it gives and its image.</summary>
    public class ShopData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; }
        public string ProductId { get; }
        public string Quantity { get; }
        public Action<Action<Sprite>> LoadProduct { get; }
        public bool IapStatus { get; private set; }

        public ShopData(string id, string productId, string quantity, Action<Action<Sprite>> loadProduct)
        {
            Id = id;
            ProductId = productId;
            Quantity = quantity;
            LoadProduct = loadProduct;
        }

        /// <summary>Whether the store is ready to sell it (the buy button works only then).</summary>
        public void SetUpdateIAPStatus(bool value)
        {
            // An unchanged value raises no PropertyChanged.
            if (IapStatus == value)
            {
                return;
            }
            IapStatus = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IapStatus)));
        }
    }
}
