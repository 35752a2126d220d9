/*
 * Wraps an IapCore store client for the game. The constructor builds the client from the game and
 * store config and starts setup, and setup's callback sets IsReady to true. Product lookups turn
 * the client's result into either a single ProductData or a dictionary keyed by product id.
 * Purchases pass through a pending flag, so only one store purchase is in flight at a time.
 */
using Dml.IAPAsync;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IAP กับ Unity 
/// </summary>
public class RemoteIAP
{
    private IapCore _Iap;

    /// <summary>
    /// True from the moment a purchase is sent until its result comes back; it is public, so
    /// outside code can read or change it too.
    /// </summary>
    public bool _PurchasePending = false;
    /// <summary>
    /// Starts false and is set true by the setup callback; nothing in this class sets it back to
    /// false.
    /// </summary>
    public Dml.PubSubValue<bool> IsReady = new Dml.PubSubValue<bool>(false);

    public RemoteIAP() 
    {
        _Iap = new IapCore(new IapCore.Param
        {
            GameId =PluginInfo.SELDERIOGameID,
            GooglePlayKey =IAPConfig.IAPGooglePlayKey,
            FBProductUrl =IAPConfig.IAPFBProductURL,
        });

        _Iap.Setup(() =>
        {
            IsReady.SetValue(true);
        });

    }

    /// <summary>
    /// อัพเดต user id กับ server เพื่อส่งกลับมาให้ตอน call back ซื้อเสร็จuู
    /// </summary>
    /// <param name="userId">user id</param>
    /// <param name="serverId">server id</param>
    public void SetGameUserIdAndServerId(uint userId, int serverId)
    {
        _Iap.SetGameUserIdAndServerId(userId, serverId);
    }

    public void RequestOneProductDetail(string productId, Action<ProductData> onData)
    {
        //allow only 1 id
        string[] ids = new string[] { productId };
        _Iap.RequestProductDetails(ids, (result) =>
        {
            // Gives null on failure, on missing data, or on any count other than exactly one, e.g.
            // two returned items still yield null.
            onData?.Invoke(result.Type == IapResultType.Success && result.Data != null && result.Data.Length == 1 ? result.Data[0] : null);
        });
    }

    public void RequestManyProductDetails(IReadOnlyList<string> productIds, Action<Dictionary<string, ProductData>> onData)
    {
        _Iap.RequestProductDetails(productIds, (result) =>
        {
            if (result.Type == IapResultType.Success && result.Data != null && result.Data.Length > 0)
            {
                var dict = new Dictionary<string, ProductData>();
                foreach (var item in result.Data)
                {
                    if (item.ProductId != null)
                    {
                        // Items with a null id are dropped, and a repeated id keeps the last item
                        // seen.
                        dict[item.ProductId] = item;
                    }
                }
                onData?.Invoke(dict);
            }
            else
            {
                // Failure or an empty result gives an empty dictionary, never null.
                onData?.Invoke(new Dictionary<string, ProductData>());
            }
        });
    }

    /// <summary>
    /// Purchase ยิงไปซื้ออันไหน แล้ว จะ callback ออกมาพักนึง
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="onPurchased"></param>
    public void Purchase(string productId, Action<(IapResultType Type, string Error, PurchaseData Data)> onPurchased)
    {
        if (_PurchasePending)
        {
            Debug.LogWarning("IAP purchase pending");
            // A second purchase while one is in flight fails at once with a Fail result and never
            // reaches the store.
            onPurchased?.Invoke((IapResultType.Fail, "IAP purchase pending", null));
            return;
        }

        _PurchasePending = true;
        _Iap.Purchase(productId, (result) =>
        {
            // The caller sees the result before the pending flag clears, so a purchase started
            // from inside onPurchased is rejected as pending.
            onPurchased?.Invoke(result);

            if (result.Type != IapResultType.Success)
            {
                if (result.Type == IapResultType.Cancel)
                    Debug.Log("Purchase cancelled by user");
                else
                    Debug.LogError($"PurchaseFailedType : {result.Type}\n{result.Error}");
            }

            _PurchasePending = false;
        });
    }
}
