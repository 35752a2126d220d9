using UnityEngine;

public class NewbiePromotionUI : MonoBehaviour
{
    [SerializeField] private UIProduct[] products;

    /// <summary>Marks each package bought or not, by its index.</summary>
    public void UpdateStatus(bool[] statuses)
    {
        for (var i = 0; i < this.products.Length; i++)
        {
            this.products[i].SetPurchased(i < statuses.Length && statuses[i]);
        }
    }
}
