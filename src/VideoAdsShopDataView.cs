/*
 * Shows the video-ads exchange items as product entries built from a template. Setup stores the
 * model, the template's UIProduct and the trade callback, then binds Redraw to the model. Redraw
 * hands the product list and the items to UIProduct.Rebuild with a setup step for each item.
 * OnDestroy unbinds Redraw so the model stops calling into this view. The item data is immutable,
 * so a new limit needs a new item.
 */
using System;
using System.Collections.Generic;
using Dml.UIKit;
using UnityEngine;

/// <summary>The video-ads exchange's items: each bought with ads tokens, up to its limit.</summary>
public class VideoAdsShopDataView : MonoBehaviour
{
    private readonly List<UIProduct> products = new List<UIProduct>();
    private BindDataModel<VideoAdsShopData> model;
    private UIProduct template;
    private Action<int> onTrade;

    public void Setup(BindDataModel<VideoAdsShopData> model, GameObject template, Action<int> onTrade)
    {
        this.model = model;
        this.template = template.GetComponent<UIProduct>();
        this.onTrade = onTrade;
        this.model.Bind(this.Redraw);
    }

    private void Redraw(IReadOnlyList<VideoAdsShopData> items)
    {
        // Unity's overloaded bool is false once this component is destroyed, so a late call
        // returns here instead of touching its transform.
        if (!this)
        {
            return;
        }
        UIProduct.Rebuild(this.products, this.template, this.transform, items, (product, item) =>
        {
            // The lambda captures item, so a product's trade reports its own Id. For example,
            // LimitText "Left {0}" with Limit 3 gives "Left 3", and Obtain 50 with Currency "Gem"
            // gives "50 Gem". The last argument is false when Limit is 0 or below.
            product.Setup(new UIProduct.Param
            {
                Price = item.Price.ToString(),
                Quantity = item.Obtain + " " + item.Currency,
                Desc = string.Format(item.LimitText, item.Limit),
                ShowDesc = true,
                LoadProduct = item.LoadProduct
            }, () => this.onTrade?.Invoke(item.Id), item.Limit > 0);
        });
    }

    protected void OnDestroy()
    {
        // The null check covers a component destroyed before Setup ever ran.
        this.model?.Unbind(this.Redraw);
    }

    /// <summary>
    /// One exchange item: Obtain of Currency for Price ads tokens, Limit more times. LimitText is the
    /// limit's format ({0} = Limit).
    /// </summary>
    public class VideoAdsShopData
    {
        public int Id { get; }
        public int Limit { get; }
        public int Price { get; }
        public string Currency { get; }
        public int Obtain { get; }
        public string LimitText { get; }
        public Action<Action<Sprite>> LoadProduct { get; }

        public VideoAdsShopData(int id, int limit, int price, string currency, int obtain, string limitText, Action<Action<Sprite>> loadProduct)
        {
            Id = id;
            Limit = limit;
            Price = price;
            Currency = currency;
            Obtain = obtain;
            LimitText = limitText;
            LoadProduct = loadProduct;
        }

        /// <summary>A copy with the new limit.</summary>
        public VideoAdsShopData UpdateLimit(int limit)
        {
            // Every property is get-only, so a changed limit means a new instance that carries
            // over all the other fields.
            return new VideoAdsShopData(Id, limit, Price, Currency, Obtain, LimitText, LoadProduct);
        }
    }
}
