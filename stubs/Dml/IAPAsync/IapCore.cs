// Stand-in for the maker's store library (Dml.IAPAsync): billing is not rebuilt. The products come
// from a list the host gives; every purchase answers unpaid unless a test's own call sets the answer.
// Like the store, each answer comes on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dml.IAPAsync
{
    public enum IapResultType
    {
        Success,
        Fail,
        Cancel,
    }

    public class ProductData
    {
        public string ProductId { get; set; }
        public string Price { get; set; }
        public decimal PriceAmount { get; set; }
        public string CurrencyCode { get; set; }
        public string Description { get; set; }
    }

    public class PurchaseData
    {
        public string ProductId { get; set; }
        public uint UserId { get; set; }
    }

    public class IapCore
    {
        private static readonly List<ProductData> products = new List<ProductData>();
        private static (IapResultType Type, string Error)? nextAnswer;
        private uint userId;

        public IapCore(Param param) { }

        /// <summary>The host's product list: what the store sells and at what price.</summary>
        public static void SetProducts(params ProductData[] list)
        {
            products.Clear();
            products.AddRange(list);
        }

        /// <summary>A test's own call: the next purchase answers this instead of unpaid.</summary>
        public static void AnswerNextPurchase(IapResultType type, string error = null) => nextAnswer = (type, error);

        public void Setup(Action onReady) => Later(onReady);

        public void SetGameUserIdAndServerId(uint userId, int serverId)
        {
            this.userId = userId;
        }

        /// <summary>Answers the listed products' details; fails when any id is not on the list.</summary>
        public void RequestProductDetails(IReadOnlyList<string> productIds, Action<(IapResultType Type, ProductData[] Data)> onResult)
        {
            ProductData[] found = productIds.Select(id => products.FirstOrDefault(p => p.ProductId == id)).ToArray();
            Later(() => onResult(found.Contains(null) ? (IapResultType.Fail, null) : (IapResultType.Success, found)));
        }

        public void Purchase(string productId, Action<(IapResultType Type, string Error, PurchaseData Data)> onResult)
        {
            (IapResultType Type, string Error) answer = nextAnswer ?? (IapResultType.Fail, "unpaid");
            nextAnswer = null;
            if (products.All(p => p.ProductId != productId)) answer = (IapResultType.Fail, "unknown product " + productId);
            PurchaseData data = answer.Type == IapResultType.Success ? new PurchaseData { ProductId = productId, UserId = userId } : null;
            Later(() => onResult((answer.Type, answer.Error, data)));
        }

        private static void Later(Action action) => EngineHost.frameStart.Add(action);

        public class Param
        {
            public string GameId;
            public string GooglePlayKey;
            public string FBProductUrl;
        }
    }
}
