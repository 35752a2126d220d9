/*
 * Displays one store product and wires its buy button, while the static Rebuild replaces a whole
 * list of such views. Setup fills the texts, applies the purchased state through SetPurchased and
 * starts the image load, whose callback may come later. SetPurchased can be called again
 * afterwards and keeps the button disabled while canBuy is false or the product is purchased.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIProduct : MonoBehaviour
{
    [SerializeField] private Image productImage;
    [SerializeField] private Text price;
    [SerializeField] private Text quantity;
    [SerializeField] private Text saving;
    [SerializeField] private Text oldPrice;
    [SerializeField] private Text desc;
    [SerializeField] private GameObject purchased;
    [SerializeField] private Button buyButton;

    private bool canBuy;

    public void Setup(Param param, Action onBuy, bool canBuy = true)
    {
        this.price.text = param.Price;
        this.quantity.text = param.Quantity;
        this.saving.gameObject.SetActive(param.SavingValue > 0);
        // The text is set even when it is hidden; a SavingValue of 20 reads "-20%".
        this.saving.text = "-" + param.SavingValue + "%";
        this.oldPrice.gameObject.SetActive(param.OldPrice > 0);
        // An OldPrice of 100 with Currency "USD" reads "100 USD".
        this.oldPrice.text = param.OldPrice + " " + param.Currency;
        this.desc.gameObject.SetActive(param.ShowDesc);
        this.desc.text = param.Desc;
        // Must be stored before the next line, because SetPurchased reads it.
        this.canBuy = canBuy;
        this.SetPurchased(param.Purchased);
        param.LoadProduct?.Invoke(sprite =>
        {
            // The sprite may arrive after this view is destroyed, and Unity's null check skips it
            // then.
            if (this.productImage)
            {
                this.productImage.sprite = sprite;
            }
        });
        this.buyButton.onClick.RemoveAllListeners();
        this.buyButton.onClick.AddListener(() => onBuy?.Invoke());
    }

    /// <summary>
    /// Destroys the views in shown and fills it anew: per item, in order, an active copy of the
    /// template under parent, set up by setup.
    /// </summary>
    public static void Rebuild<T>(List<UIProduct> shown, UIProduct template, Transform parent, IEnumerable<T> items, Action<UIProduct, T> setup)
    {
        // Old views go first, so afterwards shown holds exactly the new views in item order.
        foreach (var product in shown)
        {
            Destroy(product.gameObject);
        }
        shown.Clear();
        foreach (var item in items)
        {
            var product = Instantiate(template, parent);
            product.gameObject.SetActive(true);
            setup(product, item);
            shown.Add(product);
        }
    }

    /// <summary>A purchased product shows its mark and can't be bought again.</summary>
    public void SetPurchased(bool value)
    {
        this.purchased.SetActive(value);
        this.buyButton.interactable = this.canBuy && !value;
    }

    public struct Param
    {
        public string ProductId;
        public int Index;
        public string Price;
        public decimal PriceAmount;
        public string Currency;
        public string Quantity;
        public int SavingValue;
        public int OldPrice;
        public string Desc;
        public bool ShowDesc;
        public bool Purchased;
        public Action<Action<Sprite>> LoadProduct;
    }
}
