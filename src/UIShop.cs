/*
 * Builds the shop screen's scrollable content from the Param that Setup receives, then keeps it
 * current through public update methods and subscribed callbacks. Setup removes the previous
 * children and bindings. It then adds children in a fixed order: newbie diamond and ticket
 * promotions, the no-ads offer, one product category per ShopData entry, the daily-login banner
 * and the video-ads/exchange category, and finally scrolls to the requested category. Store prices
 * arrive through RemoteIAP callbacks; each one appends to its category's list, re-sorts it and
 * pushes the whole array to that category's UI. The other members read fields that Setup fills, so
 * Setup has to run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dml.UIKit;

public class UIShop : MonoBehaviour
{
    /// <summary>
    /// Holds one ShopDataView per shop category, added by the container callback in Setup. It grows
    /// in step with shopModels and observeTicketShopData, so the last entries of the three lists
    /// belong to the same category.
    /// </summary>
    private readonly List<ShopDataView> shopDataViews = new();
    private readonly List<BindDataModel<ShopDataView.ShopData>> shopModels = new();
    /// <summary>
    /// Holds one observable collection per param.ShopData entry, in dictionary enumeration order.
    /// UpdateIAPStatus walks every item in all of them.
    /// </summary>
    private readonly List<ObservableCollection<ShopDataView.ShopData>> observeTicketShopData = new();
    /// <summary>
    /// Created once and only cleared or edited in place afterwards. The video-ads model binds to
    /// this instance, and OnVideoAdsShopUpdate and UpdateVideoAdsProductLimit change its slots so
    /// the bound view sees the changes.
    /// </summary>
    private ObservableCollection<VideoAdsShopDataView.VideoAdsShopData> observeVideoAdsShopData = new();

    [SerializeField] private GameObject productCategoryTemplate;
    [SerializeField] private GameObject videoAdsCategoryTemplate;
    [SerializeField] private UIPromotionCategory diamondPromotionCategoryTemplate;
    [SerializeField] private UIPromotionCategory ticketPromotionCategoryTemplate;
    [SerializeField] private UIPromotionCategory noAdsPromotionTemplate;
    [SerializeField] private GameObject productTemplate;
    [SerializeField] private GameObject videoAdsProductTemplate;
    [SerializeField] private GameObject dailyLoginBannerTemplate;
    [SerializeField] private RectTransform content;
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private RectTransform scrollRect;

    private Param param;
    private VideoAdsShopDataView videoAdsShopDataView;
    private BindDataModel<VideoAdsShopDataView.VideoAdsShopData> videoAdsShopModel;
    /// <summary>
    /// Viewport height captured in Setup. Update compares against it to detect a layout change and
    /// scroll to the category again.
    /// </summary>
    private float originalScrollHeight;
    /// <summary>
    /// Set once the re-scroll in Update has run. Setup never resets it, so that re-scroll happens
    /// at most once per component.
    /// </summary>
    private bool checkUpdateScreen;

    private UIVideoAdsCategory videoAdsCategory;
    private UIVideoAdsButton videoAdsBanner;
    private UIWithNotice dailyLoginBanner;
    private UIPromotionCategory noAdsPromotionCategory;
    
    /// <summary>
    /// True only when both newbie promotion templates are assigned and the first chapter is
    /// complete. GotoCategory uses it to shift category indices.
    /// </summary>
    private bool isShowingPromotion;
    private (string, NewbiePromotionUI) promotionPopup = ("", null);

    public void Setup(Param param)
    {
        this.param = param;
        // Captured before any children are removed or added, as the reference height for Update.
        originalScrollHeight = scrollRect.rect.height;
        
        // Remove all dummy data from Hierarchy
        for (var i = content.childCount - 1; i >= 0; --i)
        {
            // Children are destroyed at once, not deferred to the end of the frame. Otherwise old
            // children would still count in childCount and in the child indices that GotoCategory
            // uses at the end of this same call. The loop runs backwards because each removal
            // shifts the later indices.
            DestroyImmediate(content.GetChild(i).gameObject);
        }

        // Unsubscribe purchase callback
        foreach (var shopDataView in shopDataViews)
        {
            // Removes the handlers that an earlier Setup registered, so a repeated Setup does not
            // leave duplicate purchase or IAP-status callbacks.
            shopDataView.UnsubscribeOnBuyProduct(BuyShopProduct);
            shopDataView.UnsubscribeOnUpdateIAPStatus(UpdateIAPStatus);
        }
        shopDataViews.Clear();
        shopModels.Clear();
        observeTicketShopData.Clear();
        videoAdsShopDataView = null;
        // The old model is detached from the shared collection before that collection is cleared
        // and bound to a fresh model below.
        if (videoAdsShopModel != null)
        {
            videoAdsShopModel.UnbindData(observeVideoAdsShopData);
        }
        videoAdsShopModel = new();
        observeVideoAdsShopData.Clear();
        
        // add newbie package UI
        var newbieTicketProductCategory = "newbie_ticket";
        var newbieProductCategory = "newbie";
        // Both purchase records are read before the visibility check. The buy lambdas and price
        // callbacks capture them, and their PurchaseStatuses are indexed by package position.
        var diamondPurchaseData = param.GameState.GetPromotionPurchaseData(newbieProductCategory);
        var ticketPurchaseData = param.GameState.GetPromotionPurchaseData(newbieTicketProductCategory);
        // Template fields use Unity object truthiness, so an unassigned template turns the
        // promotions off.
        isShowingPromotion = diamondPromotionCategoryTemplate &&
                             ticketPromotionCategoryTemplate &&
                             param.GameState.IsComplete1Chapter();
        if (isShowingPromotion)
        {
            var diamondPackages = param.GetPromotionData.Invoke(newbieProductCategory);
            var ticketPackages = param.GetPromotionData.Invoke(newbieTicketProductCategory);
            
            // diamond promotion
            var diamondPromotionCategory = Instantiate<UIPromotionCategory>(diamondPromotionCategoryTemplate, content.transform);
            // An expired reset time asks the server to refresh purchase statuses. A buy goes
            // through PromotionBuyProduct with this category's key and purchase record.
            diamondPromotionCategory.Setup(new()
            {
                onResetTimeExpired = () => { NetworkHelper.SendRequestUpdatePromotionPurchasedStatus(); },
                onBuyProduct = (index, id, productId, onSuccess) => PromotionBuyProduct(newbieProductCategory, diamondPurchaseData, index, id, productId, onSuccess)
            });
            // Shared by all price callbacks of this category; each callback adds one entry.
            var diamondPromoSetupParam = new List<UIProduct.Param>();
            
            // request for detail
            for (var i = 0; i < diamondPackages.Count; i++)
            {
                // The for-loop variable is shared across iterations, so the index is copied for
                // each callback to keep its own package position.
                int index = i;
                var package = diamondPackages[i];
                // Each callback adds one product and then refreshes the whole category. With three
                // packages, UpdateData runs three times, with one, two and three entries, and
                // shows partial lists until every detail has arrived.
                param.Iap.RequestOneProductDetail(package.productId, productData =>
                {
                    if (productData == null)
                    {
                        productData = new()
                        {
                            Price = "N/A",
                            PriceAmount = 0,
                            ProductId = package.productId
                        };
                    }
                
                    // Product data fields replace these defaults, and a missing field shows as
                    // "N/A".
                    var price = "N/A";
                    var currencyCode = "currency";
                    var desc = "desc";
                    if (productData != null)
                    {
                        price = productData.Price ?? "N/A";
                        currencyCode = productData.CurrencyCode ?? "N/A";
                        desc = productData.Description ?? "N/A";
                    }
                    
                    var rewardAmount = new Database.PromotionShopRewardData.RewardAmount { amount = 0, reward_id = 0 };
                    // The resource key is the last dot-separated segment of the product id. For
                    // example, "com.game.diamond_1" gives "diamond_1" for LoadShop.
                    var productLst = package.productId.Split(".");
                    var productName = productLst[productLst.Length - 1];
                    diamondPromoSetupParam.Add(new UIProduct.Param()
                    {
                        Price = price,
                        PriceAmount = productData.PriceAmount,
                        Quantity = rewardAmount.amount + " " + param.Database.GetCurrencyName(GameType.CurrencyType.Diamond),
                        SavingValue = rewardAmount.saving ?? 0,
                        LoadProduct = callback => param.ResourceLoader.LoadShop(productName, callback),
                        Currency = currencyCode,
                        Desc = desc,
                        Purchased = index < diamondPurchaseData.PurchaseStatuses.Length && diamondPurchaseData.PurchaseStatuses[index],
                        ProductId = package.productId,
                        OldPrice = rewardAmount.oldPrice ?? 0,
                        Index = index
                    });
                    
                    // Sorting by price puts the cheapest first, and placeholders with PriceAmount
                    // 0 go to the front. Index keeps the package's original position, so a later
                    // purchase marks the right status slot.
                    diamondPromoSetupParam.Sort((a, b) => a.PriceAmount.CompareTo(b.PriceAmount));
                    
                    // setup data
                    diamondPromotionCategory.UpdateData(new ()
                    {
                        resetTime = diamondPurchaseData.ResetTime,
                        productParams = diamondPromoSetupParam.ToArray()
                    });
                });
            }
            
            // ticket promotion
            var ticketPromotionCategory = Instantiate<UIPromotionCategory>(ticketPromotionCategoryTemplate, content.transform);
            // Mirrors the diamond promotion, using the ticket key, the ticket purchase record and
            // the ticket currency name.
            ticketPromotionCategory.Setup(new()
            {
                onResetTimeExpired = () => { NetworkHelper.SendRequestUpdatePromotionPurchasedStatus(); },
                onBuyProduct = (index, id, productId, onSuccess) => PromotionBuyProduct(newbieTicketProductCategory, ticketPurchaseData, index, id, productId, onSuccess)
            });
            var ticketPromoSetupParam = new List<UIProduct.Param>();
            for (var i = 0; i < ticketPackages.Count; i++)
            {
                // Copied for the same reason as the diamond loop's index.
                var index = i;
                var package = ticketPackages[i];
                param.Iap.RequestOneProductDetail(package.productId, productData =>
                {
                    if (productData == null)
                    {
                        productData = new()
                        {
                            Price = "N/A",
                            PriceAmount = 0,
                            ProductId = package.productId
                        };
                    }
                
                    var price = "N/A";
                    var currencyCode = "currency";
                    var desc = "desc";
                    if (productData != null)
                    {
                        price = productData.Price ?? "N/A";
                        currencyCode = productData.CurrencyCode ?? "N/A";
                        desc = productData.Description ?? "N/A";
                    }
                    
                    var rewardAmount = new Database.PromotionShopRewardData.RewardAmount { amount = 0, reward_id = 0 };
                    var productLst = package.productId.Split(".");
                    var productName = productLst[productLst.Length - 1];
                    ticketPromoSetupParam.Add(new UIProduct.Param()
                    {
                        Price = price,
                        PriceAmount = productData.PriceAmount,
                        Quantity = rewardAmount.amount + " " + param.Database.GetCurrencyName(GameType.CurrencyType.Ticket),
                        SavingValue = rewardAmount.saving ?? 0,
                        LoadProduct = callback => param.ResourceLoader.LoadShop(productName, callback),
                        Currency = currencyCode,
                        Desc = desc,
                        Purchased = index < ticketPurchaseData.PurchaseStatuses.Length && ticketPurchaseData.PurchaseStatuses[index],
                        Index = index,
                        OldPrice = rewardAmount.oldPrice ?? 0,
                        ProductId = package.productId
                    });
                    
                    ticketPromoSetupParam.Sort((a, b) => a.PriceAmount.CompareTo(b.PriceAmount));
                    
                    // setup data
                    ticketPromotionCategory.UpdateData(new ()
                    {
                        resetTime = ticketPurchaseData.ResetTime,
                        productParams = ticketPromoSetupParam.ToArray()
                    });
                });
            }
        }

        // add non ad special offer
        if (param.GameState.IsComplete1Chapter())
        {
            var noAdsParams = new List<UIProduct.Param>();
            noAdsPromotionCategory = Instantiate<UIPromotionCategory>(noAdsPromotionTemplate, content.transform);
            // Buying here sends only the product id to the server. The index, id and success
            // callback are ignored, and an expired reset time does nothing.
            noAdsPromotionCategory.Setup(new()
            {
                onBuyProduct = (_, _, productId, _) => NetworkHelper.SendRequestCheckUserNoAds(productId),
                onResetTimeExpired = () => { },
                onInfo = () => param.DialogBuilder.NewNoAdsNoticeDialog(),
                emptyTimeMessage = "อ่านฟรีโดยไม่มีโฆษณา ลองเลย!"
            });
            // Packages come from the local database. A null list adds no products, but the
            // category is still shown through the UpdateData call after this block.
            var packages = param.Database.GetPromotionShop("noads");
            if (packages != null)
            {
                // Maps each product id to its database position so that callbacks, which identify
                // products only by id, can restore that order. A duplicate product id makes Add
                // throw.
                Dictionary<string, int> productIndex = new();
                for (var i = 0; i < packages.Count; i++)
                {
                    var package = packages[i];
                    productIndex.Add(package.productId, i);
                    
                    // Empty segments are dropped, so a trailing dot does not leave an empty last
                    // segment as the image key.
                    var productBreak = package.productId.Split(".", StringSplitOptions.RemoveEmptyEntries);
                    var image = productBreak[productBreak.Length - 1];
                    var desc = package.desc;
                    // The displayed amount comes from the android reward data, with a suffix
                    // string appended.
                    var amount = package.rewards.android.amount + "วัน";
                    var discount = package.rewards.android.saving ?? 0;
                    var oldPrice = package.rewards.android.oldPrice ?? 0;
                    
                    // request detail
                    param.Iap.RequestOneProductDetail(package.productId, detail =>
                    {
                        // No detail gives a placeholder, as for the newbie packages.
                        detail ??= new() { Price = "N/A", PriceAmount = 0, ProductId = package.productId };
                        // A placeholder carries the package's own id, so it is always found. Only
                        // a detail that returns an unknown id throws.
                        if (!productIndex.ContainsKey(detail.ProductId))
                        {
                            throw new Exception("Error - found error by loading " + detail.ProductId);
                        }
                        var index = productIndex[detail.ProductId];
                        noAdsParams.Add(new UIProduct.Param
                        {
                            Price = detail.Price,
                            Quantity = amount,
                            Desc = desc,
                            ShowDesc = true,
                            ProductId = detail.ProductId,
                            Currency = detail.CurrencyCode,
                            LoadProduct = callback => param.ResourceLoader.LoadShop(image, callback),
                            SavingValue = discount,
                            OldPrice = oldPrice,
                            Index = index
                        });
                        // Sorting by Index restores database order, unlike the newbie packages,
                        // which sort by price.
                        noAdsParams.Sort((a, b) => a.Index.CompareTo(b.Index));
                        
                        noAdsPromotionCategory.UpdateData(new()
                        {
                            productParams = noAdsParams.ToArray(),
                            resetTime = param.GameState.GetNoAdsTimer() ?? DateTime.Now,
                        });
                    });
                }
            }

            // Pushes whatever has been collected so far, which is empty unless a detail callback
            // ran synchronously. This gives the category its timer before any price arrives, or
            // when there are no packages.
            noAdsPromotionCategory.UpdateData(new()
            {
                productParams = noAdsParams.ToArray(),
                resetTime = param.GameState.GetNoAdsTimer() ?? DateTime.Now,
            });
        }
        
        // add shop product container
        foreach (var pair in param.ShopData)
        {
            var category = Instantiate(productCategoryTemplate, content.transform).GetComponent<UIProductCategory>();

            // Create Observable for each category
            observeTicketShopData.Add(new());
            for (var i = 0; i < pair.Value.ShopDataView.Count; i++)
            {
                observeTicketShopData[observeTicketShopData.Count - 1].Add(pair.Value.ShopDataView[i]);
            }

            // The container callback fetches or adds the ShopDataView. The last-element lookups
            // below pick up this view only if category.Setup runs the callback before returning.
            category.Setup(pair.Value.CategoryTitle, container =>
            {
                var view = container.GetComponent<ShopDataView>();
                if (view == null)
                {
                    view = container.AddComponent<ShopDataView>();
                }
                shopDataViews.Add(view);
            }, pair.Value.CategoryTitle);

            // Binding Data
            shopModels.Add(new());
            shopModels[shopModels.Count - 1].BindData(observeTicketShopData[observeTicketShopData.Count - 1]);
            // Wires the view to this category's model, with BuyShopProduct and UpdateIAPStatus as
            // the handlers the next Setup unsubscribes.
            shopDataViews[shopDataViews.Count - 1].Setup(
                shopModels[shopModels.Count - 1],
                productTemplate,
                param.Iap,
                BuyShopProduct,
                UpdateIAPStatus
                );
        }

        //setup DailyLoginBanner
        if (param.IsCompleteStoryOnce)
        {
            GameObject dailyLoginBannerObj = Instantiate(dailyLoginBannerTemplate, content.transform);
            // The click handler is attached only when the banner object also has a UIWithNotice.
            UIBanner dailyLoginBannerUI = dailyLoginBannerObj.GetComponent<UIBanner>();
            dailyLoginBanner = dailyLoginBannerObj.GetComponent<UIWithNotice>();
            if (dailyLoginBanner != null)
            {
                ShopNotificationData shopNotiData = param.ShopNotification.GetData(Const.SHOP_DAILY_LOGIN_NOTI_KEY);
                if (shopNotiData != null)
                {
                    // A remaining count above zero shows the notice; zero or below hides it, as
                    // does missing notification data.
                    int remainLoginCount = shopNotiData.GetParam<ShopNoticeValueLeftData>().remain;
                    if (remainLoginCount > 0)
                    {
                        dailyLoginBanner.ShowNotice();
                    }
                    else
                    {
                        dailyLoginBanner.HideNotice();
                    }
                }
                else
                {
                    dailyLoginBanner.HideNotice();
                }

                // A click opens the popup, clears the notice locally and then sends the update
                // packet to the server.
                dailyLoginBannerUI.Setup(
                    () =>
                    {
                        param.OpenDailyLoginPopup?.Invoke();
                        dailyLoginBanner.HideNotice();
                        param.ShopNotification.SendUpdatePacket();
                    }
                );
            }
        }

        // setup VideoAdsCategory
        if (param.VideoAdsActive || param.TicketExchangeActive || param.DiamondExchangeActive)
        {
            GameObject videoAdsCategoryObj = Instantiate<GameObject>(videoAdsCategoryTemplate, content.transform);
            videoAdsCategory = videoAdsCategoryObj.GetComponent<UIVideoAdsCategory>();
            CountdownTimerUI resetCountdownTimerUI = videoAdsCategoryObj.GetComponent<CountdownTimerUI>();
            if (resetCountdownTimerUI == null)
            {
                resetCountdownTimerUI = videoAdsCategoryObj.AddComponent<CountdownTimerUI>();
            }

            // UpdateVideoAdsProduct
            int remainBonusCount = 0;
            int maxBonusCount = 20;
            {
                videoAdsBanner = videoAdsCategory.GetAdsVideoBanner();
                CountdownTimerUI countdownTimerUI = videoAdsBanner.GetComponent<CountdownTimerUI>();
                if (countdownTimerUI == null)
                {
                    countdownTimerUI = videoAdsBanner.gameObject.AddComponent<CountdownTimerUI>();
                }
                ButtonManager watchVideoAdsButton = videoAdsBanner.GetComponent<ButtonManager>();

                ShopNotificationData shopNotiData = param.ShopNotification.GetData(Const.SHOP_VIDEO_ADS_NOTI_KEY);
                if (shopNotiData != null)
                {
                    try
                    {
                        var dataLeft = shopNotiData.GetParam<ShopNoticeValueLeftData>();
                        remainBonusCount = dataLeft.remain;
                        maxBonusCount = dataLeft.max;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }

                if (videoAdsBanner != null)
                {
                    // Written as remain over max. For example, 3 remaining of 20 shows "3/20".
                    videoAdsBanner.SetBonusRemainText(remainBonusCount.ToString() + "/" + maxBonusCount.ToString());
                    if (remainBonusCount > 0)
                    {
                        videoAdsBanner.ShowNotice();
                    }
                    else
                    {
                        videoAdsBanner.HideNotice();
                    }
                }

                if(watchVideoAdsButton != null)
                {
                    // The button is disabled as soon as it is clicked, so repeated taps do nothing
                    // until the countdown's OnTimeEmpty turns it back on.
                    watchVideoAdsButton.AddListener(() =>
                    {
                        watchVideoAdsButton.Interatable(false);
                        param.OnWatchVideoAds?.Invoke();
                    }, false);
                }

                // Each Clear runs before its Subscribe, so repeated Setup calls leave one handler
                // per source, not a growing list.
                param.ClearOnVideoAdsCooldownTimer?.Invoke();
                // A cooldown update shows the timer area and feeds the new time into the
                // countdown.
                param.SubscribeOnVideoAdsCooldownTimer?.Invoke((obj) =>
                {
                    if (videoAdsBanner != null)
                    {
                        videoAdsBanner.SetActiveTimerParent(true);
                    }
                    countdownTimerUI.UpdateTimerUI(obj);
                });

                param.ClearOnVideoAdsShopTimer?.Invoke();
                param.SubscribeOnVideoAdsShopTimer?.Invoke(resetCountdownTimerUI.UpdateTimerUI);

                param.ClearOnVideoAdsShopUpdate?.Invoke();
                param.SubscribeOnVideoAdsShopUpdate?.Invoke(OnVideoAdsShopUpdate);

                // The countdown components can be reused across Setup calls, so old listeners are
                // removed before new ones are added.
                countdownTimerUI.OnUpdateTime.RemoveAllListeners();
                countdownTimerUI.OnUpdateTime.AddListener((remainingTime) =>
                {
                    if(remainingTime > 0 && watchVideoAdsButton != null)
                    {
                        watchVideoAdsButton.Interatable(false);
                    }
                });
                countdownTimerUI.OnTimeEmpty.RemoveAllListeners();
                // When the countdown ends, the timer text is blanked and hidden and the watch
                // button works again.
                countdownTimerUI.OnTimeEmpty.AddListener(() => 
                {
                    if (videoAdsBanner != null)
                    {
                        videoAdsBanner.SetTimerText("");
                        videoAdsBanner.SetActiveTimerParent(false);
                    }
                    if (watchVideoAdsButton != null)
                    {
                        watchVideoAdsButton.Interatable(true);
                    }
                });

                countdownTimerUI.SetupTimer(
                    CountdownTimerUI.TimerType.Short,
                    param.VideoAdsCountdownTimer,
                    videoAdsBanner.GetTimerText(),
                    null,
                    "กดดูได้อีกครั้งใน");

                // Exchange Reset timer
                if (param.DiamondExchangeActive || param.TicketExchangeActive)
                {
                    resetCountdownTimerUI.SetupTimer(
                        CountdownTimerUI.TimerType.Short,
                        param.VideoAdsShopTimer,
                        videoAdsCategory.GetTimerText(),
                        null,
                        "รีเซ็ตกระดานรางวัลในอีก");
                }
                else
                {
                    videoAdsCategory.GetTimerText().gameObject.SetActive(false);
                }
            }
        }
        
        // Setup data
        if (videoAdsCategory != null)
        {
            videoAdsCategory.Setup(param.VideoAdsShopData.CategoryTitle, container =>
            {
                // Video-ads setup below needs this view, so it relies on the callback running
                // before Setup returns.
                videoAdsShopDataView = container.AddComponent<VideoAdsShopDataView>();
            });
            videoAdsCategory.UpdateAdsToken(param.AdsToken); // update ads token from parameter
            videoAdsCategory.SetActiveAdsBanner(param.VideoAdsActive);

            // Create Observable for each category
            foreach (var videoAdsShopDataView in param.VideoAdsShopData.VideoAdsShopDataView)
            {
                var isTicket = videoAdsShopDataView.Currency == param.Database.GetCurrencyName(GameType.CurrencyType.Ticket);
                if (videoAdsShopDataView.Currency == param.Database.GetCurrencyName(GameType.CurrencyType.Diamond) && param.DiamondExchangeActive == false)
                    continue;
                if (isTicket && param.TicketExchangeActive == false)
                    continue;
                
                observeVideoAdsShopData.Add(videoAdsShopDataView);
            }

            videoAdsCategory.SetActiveProductViewport(param.DiamondExchangeActive || param.TicketExchangeActive);

            // Binding Data
            videoAdsShopModel.BindData(observeVideoAdsShopData);
            videoAdsShopDataView.Setup(videoAdsShopModel, videoAdsProductTemplate, param.OnTradeProduct);
        }
        // Runs last, so every child that the index mapping counts already exists.
        GotoCategory(param.ShopCategory, isShowingPromotion);
    }

    /// <summary>
    /// Maps a category to a child of content and moves content so that child is at the top of the
    /// viewport. None scrolls to the top instead.
    /// </summary>
    public void GotoCategory(Database.ShopCategory shopCategory, bool showingPromo = false)
    {
        if (shopCategory != Database.ShopCategory.None)
        {
            // Forces layout so the rect sizes and child positions include the children just
            // created.
            Canvas.ForceUpdateCanvases();

            var scrollHeight = scrollRect.rect.height;
            var contentHeight = content.rect.height;
            // With the promotions shown, the category enum value is used directly as the child
            // index. Without them the index is shifted down by two, and by one more without the
            // no-ads offer. For example, category value 5 maps to child 5 with promotions and to
            // child 3 without.
            var nIndex = (int)shopCategory - (showingPromo ? 0 : 2) - (noAdsPromotionCategory ? 0 : 1);
            // Keeps the index inside the children. For example, index 9 with 6 children becomes 5.
            nIndex = Math.Clamp(nIndex, 0, content.childCount - 1);
            // The content origin minus the child's position, both in the scroll's local space. Its
            // y value is how far the child sits below the top of content, and it becomes the new
            // anchoredPosition.
            var position = (Vector2)scroll.transform.InverseTransformPoint(content.position) - (Vector2)scroll.transform.InverseTransformPoint(content.GetChild(nIndex).position);

            // Set special case
            if (contentHeight - scrollHeight < position.y && scroll != null)
            {
                scroll.verticalNormalizedPosition = 0;
                return;
            }

            content.anchoredPosition = position;
            // x is reset to zero, so only the vertical position changes.
            content.anchoredPosition = new Vector2(0, content.anchoredPosition.y);
        }
        else
        {
            if (scroll != null)
            {
                // A normalized position of 1 is the top of a vertical ScrollRect.
                scroll.verticalNormalizedPosition = 1;
            }
        }
    }
    
    protected void Update()
    {
        // Once the viewport height differs from the one captured in Setup, the scroll is redone
        // because child positions may have moved.
        if (!Mathf.Approximately(originalScrollHeight, scrollRect.rect.height) && !checkUpdateScreen)
        {
            GotoCategory(param.ShopCategory, isShowingPromotion);
            checkUpdateScreen = true;
        }
    }

    /// <summary>
    /// Adapts BuyProduct to the two-argument handler that ShopDataView takes, with no success
    /// callback.
    /// </summary>
    private void BuyShopProduct(string id, string productId)
    {
        BuyProduct(id, productId);
    }

    public void BuyProduct(string id, string productId, Action onSuccess = null)
    {
        // Does nothing when the caller supplied no OnBuyProduct.
        param.OnBuyProduct?.Invoke(id, productId, onSuccess);
    }

    /// <summary>
    /// Passes the flag to every item of every shop category. The items are called directly; no
    /// collection slot is replaced.
    /// </summary>
    public void UpdateIAPStatus(bool value)
    {
        if (observeTicketShopData != null)
        {
            foreach (var observeShopDataViews in observeTicketShopData)
            {
                foreach (var observeShopData in observeShopDataViews)
                {
                    observeShopData.SetUpdateIAPStatus(value);
                }
            }
        }
    }

    public void UpdateAdsToken(string value)
    {
        if (videoAdsCategory != null)
        {
            videoAdsCategory.UpdateAdsToken(value);
        }
    }

    /// <summary>
    /// UpdateLimit returns the value written back into the slot. Assigning through the indexer
    /// raises a replace notification for the bound view. An unknown id is ignored.
    /// </summary>
    public void UpdateVideoAdsProductLimit(int id, int limit)
    {
        if (observeVideoAdsShopData != null)
        {
            int foundIndex = FindVideoAdsShopDataIndex(id);

            if (foundIndex != -1)
            {
                observeVideoAdsShopData[foundIndex] = observeVideoAdsShopData[foundIndex].UpdateLimit(limit);
            }
        }
    }

    /// <summary>
    /// Returns the first item with a matching id, or null when none matches.
    /// </summary>
    public VideoAdsShopDataView.VideoAdsShopData GetVideoAdsShopData(int id)
    {
        if (observeVideoAdsShopData != null)
        {
            int foundIndex = FindVideoAdsShopDataIndex(id);

            if (foundIndex != -1)
            {
                return observeVideoAdsShopData[foundIndex];
            }
        }

        return null;
    }

    /// <summary>
    /// Brings the bound collection to match the incoming list without replacing the collection:
    /// extra tail items are removed, overlapping slots replaced and new ones appended. For example,
    /// current 5 and incoming 3 removes two and replaces three; current 2 and incoming 4 replaces
    /// two and adds two.
    /// </summary>
    private void OnVideoAdsShopUpdate(List<VideoAdsShopDataView.VideoAdsShopData> data)
    {
        // Remove data
        while(observeVideoAdsShopData.Count > data.Count)
        {
            observeVideoAdsShopData.RemoveAt(observeVideoAdsShopData.Count - 1);
        }

        // Replace
        for(int i = 0; i < data.Count; i++)
        {
            var originalData = data[i];
            if (i < observeVideoAdsShopData.Count)
            {
                // A new instance is built from the incoming fields, so the collection does not
                // hold the caller's objects.
                observeVideoAdsShopData[i] = new VideoAdsShopDataView.VideoAdsShopData(originalData.Id, originalData.Limit, originalData.Price, originalData.Currency, originalData.Obtain, originalData.LimitText, originalData.LoadProduct);
            }
            else
            {
                observeVideoAdsShopData.Add(new VideoAdsShopDataView.VideoAdsShopData(originalData.Id, originalData.Limit, originalData.Price, originalData.Currency, originalData.Obtain, originalData.LimitText, originalData.LoadProduct));
            }
        }
    }

    /// <summary>
    /// Copies to a List to use FindIndex. It returns the first match, or -1.
    /// </summary>
    private int FindVideoAdsShopDataIndex(int id)
    {
        return observeVideoAdsShopData.ToList().FindIndex(data => data.Id == id);
    }

    /// <summary>
    /// Does nothing when no daily-login banner was created.
    /// </summary>
    public void UpdateDailyLoginBannerNoti(bool showDailyLoginNoti)
    {
        if (dailyLoginBanner != null)
        {
            if (showDailyLoginNoti)
            {
                dailyLoginBanner.ShowNotice();
            }
            else
            {
                dailyLoginBanner.HideNotice();
            }
        }
    }

    /// <summary>
    /// Does nothing when no video-ads category was created.
    /// </summary>
    public void UpdateAdsBannerNoti(UpdateAdsBonusParam adsBonusParam)
    {
        if (videoAdsBanner != null)
        {
            // The text is BonusRemain over BonusMax, as Setup shows it, and the notice follows
            // BonusRemain.
            videoAdsBanner.SetBonusRemainText(adsBonusParam.BonusRemain.ToString() + "/" + adsBonusParam.BonusMax);
            if (adsBonusParam.BonusRemain > 0)
            {
                videoAdsBanner.ShowNotice();
            }
            else
            {
                videoAdsBanner.HideNotice();
            }
        }
    }
    
    /// <summary>
    /// handle promotion purchase, with claim after receive product
    /// </summary>
    /// <param name="promotionName">use to identify each promotion</param>
    /// <param name="purchaseData">the promotion data of current package</param>
    /// <param name="index">the index to mark as purchased</param>
    /// <param name="productId"></param>
    /// <param name="onSuccess">on success event</param>
    private void PromotionBuyProduct(string promotionName, PromotionPurchaseData purchaseData, int index, string id, string productId, Action onSuccess)
    {
        // The caller's success callback runs first. Then the package is marked as bought, and the
        // whole status array is sent, not just the changed slot.
        BuyProduct(id, productId, () =>
        {
            onSuccess?.Invoke();

            // A status array shorter than the index grows to it, the new packages unbought.
            if (index >= purchaseData.PurchaseStatuses.Length) Array.Resize(ref purchaseData.PurchaseStatuses, index + 1);
            var statuses = purchaseData.PurchaseStatuses;
            statuses[index] = true;

            // Statuses are sent as "Y" or "N". For example, true, false, true becomes "Y", "N",
            // "Y".
            var statusString = new string[statuses.Length];
            for (var i = 0; i < statuses.Length; i++) statusString[i] = statuses[i] ? "Y" : "N";

            NetworkHelper.SendUpdatePromotionPurchased(promotionName, statusString);
        });
    }

    /// <summary>
    /// Takes the first status whose name matches the popup's promotion, where "Y" becomes true and
    /// anything else false. If no name matches, the popup still gets an empty array.
    /// </summary>
    public void UpdatePromotionPopup(PromotionPurchasedStatus[] statuses)
    {
        if (promotionPopup.Item2 != null)
        {
            var packageStatus = new List<bool>();
            foreach (var status in statuses)
            {
                if (status.promotion_name.Equals(promotionPopup.Item1))
                {
                    // convert status
                    foreach (var s in status.status)
                    {
                        packageStatus.Add(s.Equals("Y"));
                    }
                    break;
                }
            }
            promotionPopup.Item2.UpdateStatus(packageStatus.ToArray());
        }
    }

    public void UpdateNoAdsTimer(DateTime expireTime)
    {
        // Unity truthiness skips the call when no no-ads category exists or it has been destroyed.
        if (noAdsPromotionCategory)
        {
            noAdsPromotionCategory.UpdateTimer(expireTime);
        }
    }

    protected void OnDisable()
    {
        if (scroll != null)
        {
            // Returns the list to the top, so the screen opens at the top the next time it is
            // enabled.
            scroll.verticalNormalizedPosition = 1;   
        }
    }

    protected void OnDestroy()
    {
        // A default Param means Setup never ran, so there are no subscriptions to clear. Otherwise
        // the external sources are told to stop calling handlers on this destroyed object.
        if (!param.Equals(default(Param)))
        {
            param.ClearOnVideoAdsCooldownTimer?.Invoke();
            param.ClearOnVideoAdsShopTimer?.Invoke();
            param.ClearOnVideoAdsShopUpdate?.Invoke();
        }
    }

    /// <summary>
    /// Everything Setup needs, passed by value: data, services, the category to open and the
    /// callbacks used to subscribe to and clear external timers and updates.
    /// </summary>
    public struct Param
    {
        public string AdsToken;
        public RemoteIAP Iap;
        public GameState GameState;
        public Database Database;
        public DialogBuilder DialogBuilder;
        /// <summary>
        /// Each entry becomes one product category, in dictionary enumeration order.
        /// </summary>
        public Dictionary<Database.ShopCategory, ShopData> ShopData;
        public VideoAdsShopData VideoAdsShopData;
        public Database.ShopCategory ShopCategory;
        public DateTime? VideoAdsCountdownTimer;
        public DateTime? VideoAdsShopTimer;
        public Action<string, string, Action> OnBuyProduct;
        public Action OnWatchVideoAds;
        public Action<int> OnTradeProduct;
        /// <summary>
        /// Paired with ClearOnVideoAdsCooldownTimer. Setup clears before subscribing and OnDestroy
        /// clears, and the shop timer and shop update pairs below work the same way.
        /// </summary>
        public Action<Action<DateTime?>> SubscribeOnVideoAdsCooldownTimer;
        public Action ClearOnVideoAdsCooldownTimer;
        public Action<Action<DateTime?>> SubscribeOnVideoAdsShopTimer;
        public Action ClearOnVideoAdsShopTimer;
        public Action<Action<List<VideoAdsShopDataView.VideoAdsShopData>>> SubscribeOnVideoAdsShopUpdate;
        public Action ClearOnVideoAdsShopUpdate;
        public Action OpenDailyLoginPopup;
        public Func<string, List<Database.PromotionShopRewardData>> GetPromotionData;

        public ShopNotification ShopNotification;
        public DailyLogin DailyLogin;
        public bool IsCompleteStoryOnce;
        public int UserId;
        public ResourceLoader ResourceLoader;
        
        public bool VideoAdsActive;
        public DateTime? VideoAdsDeactiveDate;
        
        public bool DiamondExchangeActive;
        public DateTime? DiamondExchangeDeactiveDate;
        
        public bool TicketExchangeActive;
        public DateTime? TicketExchangeDeactiveDate;
    }

    /// <summary>
    /// Remaining and maximum video-ad bonuses, shown by UpdateAdsBannerNoti as "remain/max".
    /// </summary>
    public struct UpdateAdsBonusParam
    {
        public int BonusRemain;
        public int BonusMax;
    }

    /// <summary>
    /// A category title with its items. Setup copies the items into a new observable collection, so
    /// later edits to this list are not seen by the view.
    /// </summary>
    public class ShopData
    {
        public string CategoryTitle { get; }
        public List<ShopDataView.ShopData> ShopDataView { get; }

        public ShopData(string categoryTitle, List<ShopDataView.ShopData> shopDataViewList)
        {
            CategoryTitle = categoryTitle;
            ShopDataView = shopDataViewList;
        }
    }

    /// <summary>
    /// Title and items for the video-ads category. Setup filters the items by which exchanges are
    /// active.
    /// </summary>
    public class VideoAdsShopData
    {
        public string CategoryTitle { get; }
        public Database.ShopCategory ShopCategory { get; }
        public List<VideoAdsShopDataView.VideoAdsShopData> VideoAdsShopDataView { get; }

        public VideoAdsShopData(string categoryTitle, Database.ShopCategory shopCategory, List<VideoAdsShopDataView.VideoAdsShopData> videoAdsShopDataViewList)
        {
            CategoryTitle = categoryTitle;
            ShopCategory = shopCategory;
            VideoAdsShopDataView = videoAdsShopDataViewList;
        }
    }
}
