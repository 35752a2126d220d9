/*
 * Builds the reward page: a daily reset countdown shared by two labels, the daily login strip, the
 * video ads panel with its token count, bonus counter and cooldown lock, and one generated block
 * per mission category. Setup takes everything from SetupParam and GameState and must run before
 * the update methods, because UpdateMissionProgress only refreshes categories that Setup created
 * and claims use the stored dialog builder. The ads cooldown follows GameState through a
 * subscription that Setup and OnEnable add and OnDisable removes. Timer listeners are cleared
 * before each rebinding so repeated setups do not stack them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static GameEntity;

public class UIRewardPage : MonoBehaviour
{
    [SerializeField] private CountdownTimerUI _dailyResetTimer = null;
    [SerializeField] private UIText _dailyLoginTimerText = null;
    [SerializeField] private UIDailyLogin _dailyLoginUI = null;
    [SerializeField] private UIText _adsResetTimerText = null;
    [SerializeField] private UITextTMP _adsTokenText = null;
    [SerializeField] private UITextTMP _adsBonusText = null;
    [SerializeField] private ButtonManager _adsButton = null;
    [SerializeField] private CountdownTimerUI _adsCooldownTimer = null;
    [SerializeField] private UIText _adsCooldownText = null;
    [SerializeField] private GameObject[] _adsButtonBlocker = null;
    [SerializeField] private UIRewardPageMissionCategory _missionCategoryTemplate = null;
    [SerializeField] private Transform _missionCategoryParent = null;
    
    /// <summary>
    /// Maps each category Name to its spawned block. CreateMissionCategory rebuilds it, and
    /// UpdateMissionProgress reads it to find blocks to refresh.
    /// </summary>
    private Dictionary<string, UIRewardPageMissionCategory> _missionCategoryDict = new();

    private GameState _gameState;
    private DialogBuilder _dialogBuilder;
    private Action _toShop;
    private Action _toStory;

    public void Setup(SetupParam param)
    {
        _gameState = param.GameState;
        _dialogBuilder = param.DialogBuilder;
        // set remain time
        var remainTimespan = new TimeSpan(param.DailyResetTimeRemain);
        // DailyResetTimeRemain is in ticks, because TimeSpan(long) reads ticks. For example,
        // 36,000,000,000 gives one hour, so the timer ends one hour after the local current time.
        var remainDateTime = DateTime.Now.Add(remainTimespan);

        // get wallet
        var wallet = _gameState.GetWallet();
        
        // get mission containner
        var missionContainer = _gameState.GetMissionContainer();
        
        // get notify shop
        var shopNotification = _gameState.GetShopNotification();
        var shopNotificationVideoAds = shopNotification.GetData(Const.SHOP_VIDEO_ADS_NOTI_KEY);
        // Without a video ads notification entry, the bonus counter shows 0/20.
        var adsBonusRemain = 0;
        var adsBonusMax = 20;
        if (shopNotificationVideoAds != null)
        {
            try
            {
                var dataLeft = shopNotificationVideoAds.GetParam<ShopNoticeValueLeftData>();
                adsBonusRemain = dataLeft.remain;
                adsBonusMax = dataLeft.max;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        if (_dailyResetTimer != null && _dailyLoginTimerText != null && _adsResetTimerText != null)
        {
            // One timer drives both the ads reset label and the daily login label. Both are hidden
            // when the timer reports empty and shown again on each tick.
            _dailyResetTimer.SetupTimer(CountdownTimerUI.TimerType.Mini, remainDateTime,
                new List<Text> { _adsResetTimerText, _dailyLoginTimerText }, "", "รีเซ็ตในอีก");
            
            // Listeners of an earlier Setup call are removed first.
            _dailyResetTimer.OnTimeEmpty.RemoveAllListeners();
            _dailyResetTimer.OnTimeout.RemoveAllListeners();
            _dailyResetTimer.OnUpdateTime.RemoveAllListeners();
            _dailyResetTimer.OnTimeEmpty.AddListener(() =>
            {
                _dailyLoginTimerText.gameObject.SetActive(false);
                _adsResetTimerText.gameObject.SetActive(false);
            });
            
            // Expiry is only forwarded to the caller through OnDailyResetTimerExpired.
            _dailyResetTimer.OnTimeout.AddListener(() =>
            {
                param.OnDailyResetTimerExpired?.Invoke();
            });

            _dailyResetTimer.OnUpdateTime.AddListener(remain =>
            {
                _dailyLoginTimerText.gameObject.SetActive(true);
                _adsResetTimerText.gameObject.SetActive(true);
            });
        }
        
        if (_dailyLoginUI != null)
        {
            var dailyLoginContainer = param.GameState.GetDailyLogin();
            // A default DailyLoginParam means there is no daily login data, so the strip is hidden
            // instead of set up.
            if (!param.DailyLoginParam.Equals(default(UIDailyLogin.Param)))
            {
                _dailyLoginUI.Setup(param.DailyLoginParam,
                    true,
                    onClickHelp: () => { param.DialogBuilder.NewDailyLoginInfo(); },
                    onCleanUp: () =>
                    {
                        // The cleanup callback removes the same DailyLoginSuccess handler that is
                        // subscribed below, so the container stops stamping slots once the strip
                        // is cleaned up.
                        if (dailyLoginContainer != null)
                        {
                            dailyLoginContainer.UnsubscribeOnLoginSuccess(DailyLoginSuccess);    
                        }
                    });

                if (dailyLoginContainer != null)
                {
                    dailyLoginContainer.SubscribeOnLoginSuccess(DailyLoginSuccess);    
                }
                
            }
            else
            {
                _dailyLoginUI.gameObject.SetActive(false);
            }
        }
        
        // Ads
        
        if (_adsButton)
        {
            // Replacing rather than adding keeps one ads listener across repeated Setup calls.
            _adsButton.AddAndReplaceListener(param.OnWatchVideoAds);
        }
        
        UpdateAdsToken(wallet.GetAdsToken());        
        UpdateAdsBonus(adsBonusRemain, adsBonusMax);
        SetupOrUpdateAdsCooldownTimer(param.GameState.GetVideoAdsCooldownTimer());
        
        // Unsubscribing first keeps a single cooldown handler, because OnEnable may already have
        // subscribed before Setup runs.
        UnsubscribeVideoAdsCooldownTimer();
        SubscribeVideoAdsCooldownTimer();

        // Mission
        
        CreateMissionCategory(param.MissionCategories, param.DialogBuilder, param.ToShop, param.ToStory);
    }

    /// <summary>
    /// Receives the index of the login that succeeded from the daily login container, and the
    /// matching slot gets its stamp. A missing slot is skipped.
    /// </summary>
    private void DailyLoginSuccess(int index)
    {
        if (_dailyLoginUI)
        {
            var slot = _dailyLoginUI.GetSlot(index);
            
            if (slot)
            {
                slot.Stamp(0f);    
            }
        }
    }

    public void UpdateAdsToken(int adsToken)
    {
        if (_adsTokenText)
        {
            _adsTokenText.SetMessage(adsToken.ToString());
        }
    }
    
    public void UpdateAdsBonus(int remain, int max)
    {
        if (_adsBonusText)
        {
            _adsBonusText.SetMessage($"{remain}/{max}");
        }
    }

    /// <summary>
    /// Receives the cooldown end time, also from GameState through the subscription. The ads button
    /// stays blocked while the timer has time left, and it is unblocked on timeout or when the
    /// timer reports empty.
    /// </summary>
    public void SetupOrUpdateAdsCooldownTimer(DateTime? timer)
    {
        if (_adsCooldownTimer && _adsCooldownText)
        {
            _adsCooldownTimer.SetupTimer(CountdownTimerUI.TimerType.Mini, timer, _adsCooldownText, "", "");

            _adsCooldownTimer.OnUpdateTime.RemoveAllListeners();
            _adsCooldownTimer.OnTimeout.RemoveAllListeners();
            _adsCooldownTimer.OnTimeEmpty.RemoveAllListeners();

            _adsCooldownTimer.OnUpdateTime.AddListener((remain) =>
            {
                // Any positive remaining value keeps the blocker and cooldown label visible, and
                // zero unblocks the button.
                var show = remain > 0f;
                UpdateWatchAdsBlocker(show);
                _adsCooldownText.gameObject.SetActive(show);
            });

            _adsCooldownTimer.OnTimeout.AddListener(() =>
            {
                UpdateWatchAdsBlocker(false);
                _adsCooldownText.gameObject.SetActive(false);
            });

            _adsCooldownTimer.OnTimeEmpty.AddListener(() =>
            {
                UpdateWatchAdsBlocker(false);
                _adsCooldownText.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Stores the shop and story actions that CreateMissionDetailParam reads, then destroys every
    /// existing category block before spawning new ones from the template.
    /// </summary>
    public void CreateMissionCategory(MissionCategory[] missionCategories, DialogBuilder dialogBuilder, Action toShop, Action toStory)
    {
        _toShop = toShop;
        _toStory = toStory;

        _missionCategoryDict.Clear();
        
        ClearContent();
        
        if (missionCategories != null)
        {
            foreach (var m in missionCategories)
            {
                var missionCategory = Instantiate(_missionCategoryTemplate, _missionCategoryParent);
                
                // Dictionary.Add throws on a repeated Name, so category names must be unique
                // within the array.
                _missionCategoryDict.Add(m.Name, missionCategory);

                var missionDetailParams = CreateMissionDetailParam(m);
                
                missionCategory.Setup(new ()
                {
                    title = m.GetCategoryName(),
                    missionParams = missionDetailParams,
                    remainTime = m.GetRemainTime(),
                    onExpiredTime = () =>
                    {
                        // Expiry of a category only logs, and the block is not rebuilt here.
                        Debug.Log($"{m.Name} expired");
                    }
                });
            }
        }
    }

    /// <summary>
    /// Turns one category's Missions dictionary into detail parameters, using each entry's Value,
    /// and orders unclaimed missions before claimed ones.
    /// </summary>
    private UIRewardPageMissionDetail.SetupParam[] CreateMissionDetailParam(MissionCategory m)
    {
        var missionDetailParams = new List<UIRewardPageMissionDetail.SetupParam>();
                
        foreach (var mm in m.Missions)
        {
            var mission = mm.Value;
            
            missionDetailParams.Add(new ()
            {
                id = mission.Id,
                isTimeProgress = mission.IsTimeProgress,
                reward = mission.Reward,
                claimAction = id =>
                {
                    // A claim sends the mission id to the server. When a dialog builder was
                    // stored, it also queues a reward popup showing the quantity of the first
                    // reward entry.
                    NetworkHelper.SendReceiveMissionReward((uint)id);
                    
                    if (_dialogBuilder != null)
                    {
                        _dialogBuilder.NewRewardReceive(6,
                            null, new UIRewardReceive.Config()
                            {
                                showDiamondDetail = false,
                                showTicketDetail = false,
                                canDouble = false,
                                addToQueue = true,
                                header = "ได้รับรางวัลจากภารกิจ",
                                amount = $"+ {mission.Reward[0].Quantity}"
                            });
                    }
                },
                action = mission.Action,
                toShopAction = _toShop,
                toStoryAction = _toStory,
                desc = mission.Description,
                currentProgress = mission.Progression.Progress,
                maxProgress = mission.Progression.Max,
                isClaimed = mission.Received
            });
        }
        
        // List.Sort is not stable, so only the unclaimed-before-claimed split is guaranteed. Order
        // within each group may differ from the dictionary order.
        missionDetailParams.Sort((a,b) => 
        {
            if (!a.isClaimed && b.isClaimed)
                return -1;
            
            if (a.isClaimed && !b.isClaimed)
                return 1;

            return 0;
        });

        return missionDetailParams.ToArray();
    }

    /// <summary>
    /// Only categories whose Name was registered by the last CreateMissionCategory call are
    /// refreshed. New names are ignored rather than added.
    /// </summary>
    public void UpdateMissionProgress(MissionCategory[] missionCategory)
    {
        if (_missionCategoryDict is not null)
        {
            foreach (var missions in missionCategory)
            {
                if (_missionCategoryDict.TryGetValue(missions.Name, out var existingMission))
                {
                    var missionDetailParams = CreateMissionDetailParam(missions);
                    existingMission.UpdateMissionDetail(missionDetailParams);
                }
            }
        }
    }

    /// <summary>
    /// The blockers are shown and the button is made non-interactable together, so passing true
    /// locks the ads button.
    /// </summary>
    public void UpdateWatchAdsBlocker(bool show)
    {
        if (_adsButtonBlocker != null)
        {
            foreach (var blocker in _adsButtonBlocker)
            {
                blocker.gameObject.SetActive(show);
            }
        }

        if (_adsButton)
        {
            _adsButton.Interatable(!show);
        }
    }

    /// <summary>
    /// For example, at 20:00 UTC the shifted time is 03:00 of the next day, so the result is 21
    /// hours until the following midnight.
    /// </summary>
    public static TimeSpan GetTimeUntilMidnight()
    {
        DateTime now = DateTime.UtcNow; // Use UTC to avoid daylight saving time issues
        DateTime thaiTime = now.AddHours(7); // Adjust Thai time offset
        DateTime nextMidnight = thaiTime.Date.AddDays(1); // Get next day's midnight

        return nextMidnight - thaiTime; // Calculate time remaining
    }

    /// <summary>
    /// DestroyImmediate removes the child at once, so childCount falls on each pass. A deferred
    /// Destroy would leave the count unchanged and the loop would not end.
    /// </summary>
    private void ClearContent()
    {
        if (_missionCategoryParent)
        {
            while (_missionCategoryParent.childCount > 0) 
            { 
                DestroyImmediate(_missionCategoryParent.GetChild(0).gameObject); 
            } 
        }
    }
    
    private void SubscribeVideoAdsCooldownTimer()
    {
        if (_gameState != null)
        {
            _gameState.SubscribeVideoAdsCooldownTimer(SetupOrUpdateAdsCooldownTimer);
        }
    }
    
    private void UnsubscribeVideoAdsCooldownTimer()
    {
        if (_gameState != null)
        {
            _gameState.UnsubscribeVideoAdsCooldownTimer(SetupOrUpdateAdsCooldownTimer);
        }
    }

    /// <summary>
    /// Enabling and disabling pair the GameState cooldown subscription with the page's active
    /// state.
    /// </summary>
    private void OnEnable()
    {
        SubscribeVideoAdsCooldownTimer();
    }

    private void OnDisable()
    {
        UnsubscribeVideoAdsCooldownTimer();
    }

    // Args

    public struct SetupParam
    {
        public GameState GameState;
        public DialogBuilder DialogBuilder;
        /// <summary>
        /// The tick count of time left until the daily reset.
        /// </summary>
        public long DailyResetTimeRemain;
        public Action OnDailyResetTimerExpired;
        public Action OnWatchVideoAds;
        public UIDailyLogin.Param DailyLoginParam;
        public MissionCategory[] MissionCategories;
        public Action ToShop;
        public Action ToStory;
    }
}
