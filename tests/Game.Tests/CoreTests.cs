/*
 * Tests for the shared UI helpers. Each test builds GameObjects in EngineHost and drives it with
 * frames, elapsed time, clicks, drags and key presses, then checks object state, the screen text
 * or lists of recorded callbacks. Spawn registers a prefab whose factory runs a builder and hands
 * back an instantiated copy. Dialog does the same for the registered UITextContent prefab. The
 * EngineTest base class resets EngineHost before and after every test, so the queues, prefabs and
 * PlayerPrefs from one test never reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dml.UIKit;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The engine-only parts run in the stand-in engine.</summary>
public class CoreTests : EngineTest
{
    /// <summary>A copy of a prefab the builder fills, as the game instantiates its prefabs.</summary>
    private static GameObject Spawn(string name, Action<GameObject> build)
    {
        // The prefab is a factory, so the builder runs again each time the prefab is fetched, and
        // every fetch yields a fresh object with the same components.
        EngineHost.RegisterPrefab(name, () => { var g = new GameObject(name); build(g); return g; });
        // The test gets a copy instead of the registered prefab, so changes made during the test
        // leave the prefab itself untouched.
        return Object.Instantiate(EngineHost.GetPrefab(name));
    }

    /// <summary>
    /// The cast needs the component's transform to be a RectTransform. The component is returned so
    /// a Sized call can wrap a Child call and keep the chain going.
    /// </summary>
    private static T Sized<T>(T c, float width, float height) where T : Component
    {
        ((RectTransform)c.transform).sizeDelta = new Vector2(width, height);
        return c;
    }

    /// <summary>
    /// Registering CorePrefabs on every call lets each test call Dialog without any setup of its
    /// own.
    /// </summary>
    private static GameObject Dialog()
    {
        CorePrefabs.Register();
        return Object.Instantiate(EngineHost.GetPrefab("ISP/Prefabs/UITextContent"));
    }

    /// <summary>
    /// Logs window notifications and each Update in one list, so a test can check that open events
    /// arrive before the first Update.
    /// </summary>
    private class Receiver : MonoBehaviour, IWindowTrackerReceiver
    {
        public readonly List<string> Events = new List<string>();
        public void OnWindowOpen(string name, GameObject go) => Events.Add("open " + name);
        public void OnWindowClose(string name, GameObject go) => Events.Add("close " + name);
        private void Update() => Events.Add("update");
    }

    [Fact]
    public void ButtonManagerReplacesListenerBlocksWhileCallbackRunsOrKeepsLoadingUp()
    {
        var manager = new GameObject("Btn").AddComponent<ButtonManager>();
        var calls = new List<string>();
        manager.AddListener(() => calls.Add("first"));
        manager.AddListener(() => calls.Add("first"));
        // Records whether the blocking screen exists at the moment the callback runs. The expected
        // "blocked" shows it is up during the callback.
        manager.AddAndReplaceListener(() => calls.Add(EngineHost.Find("BlockingScreen") != null ? "blocked" : "open"));
        manager.SetOnPointerDownAction(() => calls.Add("down"));
        Assert.True(EngineHost.Click("Btn"));
        Assert.NotNull(EngineHost.Find("BlockingScreen"));
        EngineHost.Frame();
        Assert.Null(EngineHost.Find("BlockingScreen"));
        // With showLoading the UILoading object only appears after time passes, so Run(1) comes
        // before the check and UILoading.Close tidies it up.
        manager.AddAndReplaceListener(() => calls.Add("load"), showLoading: true);
        EngineHost.Click("Btn");
        EngineHost.Run(1);
        Assert.NotNull(EngineHost.Find("UILoading"));
        UILoading.Close();
        manager.Interatable(false);
        EngineHost.Click("Btn");
        Assert.Equal("Btn  [button off]\n", EngineHost.ScreenText());
        // Each click logs "down" before its callback. The two "first" listeners never run because
        // AddAndReplaceListener dropped them. The third click, on the disabled button, logs only
        // "down".
        Assert.Equal(new[] { "down", "blocked", "down", "load", "down" }, calls);
        manager.SetColorTint(new ButtonManager.ColorTintParam { Pressed = Color.black });
        ColorBlock colors = manager.GetComponent<Button>().colors;
        // Only Pressed was set, so normal stays at the ColorBlock default.
        Assert.True(colors.pressedColor == Color.black && colors.normalColor == ColorBlock.defaultColorBlock.normalColor);
    }

    [Fact]
    public void ButtonAnimationTriggererSwitchesTriggerAfterItsDelayAndBack()
    {
        // With all three timings at 1 s, the trigger should be Normal before 1 s, Shine from 1 s
        // to 2 s, Normal from 2 s to 3 s, then Shine again.
        var go = Spawn("Play", g => g.AddComponent<ButtonAnimationTriggerer>().Set("switchTo", "Shine")
            .Set("delayBeforeFirstSwitch", 1f).Set("triggerTime", 1f).Set("delayForNextTrigger", 1f));
        AnimationTriggers triggers = go.GetComponent<Button>().animationTriggers;
        var seen = new List<string>();
        // Run adds up time. The totals 0.9, 1.1, 2.1 and 3.1 s fall in turn into each of the four
        // windows above.
        foreach (float t in new[] { 0.9f, 0.2f, 1f, 1f })
        {
            EngineHost.Run(t);
            seen.Add(triggers.normalTrigger);
        }
        Assert.Equal(new[] { "Normal", "Shine", "Normal", "Shine" }, seen);
        Assert.True(go.GetComponent<Animator>().GetBool("Shine"));
    }

    [Fact]
    public void ResizeTextAnimationGrowsTextToTargetAndBack()
    {
        var text = Spawn("Badge", g =>
        {
            g.AddComponent<Text>().fontSize = 20;
            g.AddComponent<ResizeTextAnimation>().Set("targetSize", 40f);
        }).GetComponent<Text>();
        int max = 0;
        // 90 frames give the size time to reach 40 and come back. The ranges allow for rounding of
        // the integer font size.
        for (int i = 0; i < 90; i++)
        {
            EngineHost.Frame();
            max = Math.Max(max, text.fontSize);
        }
        Assert.InRange(max, 39, 40);
        Assert.InRange(text.fontSize, 20, 21);
    }

    [Fact]
    public void AnimationHelpersPlaySoundsRaiseEndAndReenable()
    {
        var channel = new AudioMixerGroup { name = "Sfx" };
        var clips = new[] { new AudioClip { name = "a" }, new AudioClip { name = "b" } };
        var go = Spawn("Anim", g =>
        {
            g.AddComponent<AnimationPlaySound>().Set("channel", channel).Set("loop", true).Set("audioClip", clips);
            g.AddComponent<AnimationPlaySoundOneShot>().Set("channel", channel).Set("audioClip", clips);
            g.AddComponent<AnimationEnd>();
            g.AddComponent<AutoEnable>().Set("behaviour", g.AddComponent<Image>());
        });
        var sound = go.GetComponent<AnimationPlaySound>();
        // Index 2 is past the end of the two-clip array, so no AudioSource is created. Index 1
        // then adds one that loops clips[1] on the Sfx mixer group.
        sound.Play(2);
        Assert.Null(go.GetComponent<AudioSource>());
        sound.Play(1);
        var source = go.GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.loop && source.clip == clips[1] && source.outputAudioMixerGroup == channel);
        go.GetComponent<AnimationPlaySoundOneShot>().PlayOneShot(0);
        // One-shot sounds play on a shared player under SoundFxPlayer, in a child named after the
        // mixer group.
        var fx = EngineHost.Find("SoundFxPlayer/Sfx").GetComponent<AudioSource>();
        Assert.True(fx.isPlaying && fx.clip == clips[0]);

        int ended = 0;
        go.GetComponent<AnimationEnd>().OnEnd += () => ended++;
        go.SendMessage("OnAnimationEnd");
        Assert.Equal(1, ended);
        // AutoEnable turns the Image back on within one frame of it being turned off.
        go.GetComponent<Image>().enabled = false;
        EngineHost.Frame();
        Assert.True(go.GetComponent<Image>().enabled);
    }

    [Fact]
    public void TextHelperBreaksAtMeasuredWidthKeepingTagsAndLimits()
    {
        // At width 120 and size 20, "foo bar" moves to a second line. Every word and space inside
        // the bold span gets its own <b> pair, so the tags still balance after the break.
        Assert.Equal("<b>hello</b><b> </b><b>world</b>\nfoo bar", TextHelper.GetArrangeText("<b>hello world</b> foo bar", 120, null, 20, FontStyle.Normal, 1, false));
        // With one line allowed, the text is cut and "..." is added once the limit is reached.
        Assert.Equal("one two th...", TextHelper.GetArrangeText("one two three four five six", 100, null, 10, FontStyle.Normal, 1, false, true, 1));
        var oneLine = new TextHelper.ArrangeTextOption { HaveLimitLine = true, LimitLine = 1 };
        // At width 60 only one word and its trailing space fit per line. The default option sets
        // no line limit, so all three words break.
        Assert.Equal("aaa \nbbb \nccc", TextHelper.GetArrangeTextTMP("aaa bbb ccc", 60, null, 20, null, 1, false, default));
        // LimitLine 1 allows a single break, and everything after it stays on the second line
        // unwrapped.
        Assert.Equal("aaa \nbbb ccc ddd", TextHelper.GetArrangeTextTMP("aaa bbb ccc ddd", 60, null, 20, null, 1, false, oneLine));
        // "bold" maps to <b>, "size=big" to <size=150%>, and an unknown style leaves the text
        // bare.
        Assert.Equal("<b>hi</b> <size=150%>hi</size> hi", string.Join(" ", new[] { "bold", "size=big", "plain" }.Select(s => TextHelper.AddTextStyle("hi", s))));
        // Each line is trimmed and indented by four spaces.
        Assert.Equal(new[] { "    a", "    b" }, TextHelper.GetMessageInLightNovelFormat("a\n b "));
    }

    [Fact]
    public void WordCutWrapsItsMessageAndRewrapsWhenTheWidthChanged()
    {
        var cut = Spawn("Canvas", g =>
        {
            g.AddComponent<Canvas>();
            var text = Sized(g.Child<Text>("Message"), 120, 40);
            text.fontSize = 20;
            text.gameObject.AddComponent<WordCut>().Set("_Text", text).Set("_TargetRect", text.transform);
        }).GetComponentInChildren<WordCut>();
        cut.SetMessage("hello world foo bar");
        Assert.Equal("hello world\nfoo bar", cut.GetText);
        // The WordCut sits on the Text object, which is also its target rect. Widening it to 200
        // should make the next frame rewrap everything onto one line.
        Sized(cut, 200, 40);
        EngineHost.Frame();
        Assert.Equal("hello world foo bar", cut.GetText);
    }

    [Fact]
    public void UIQueueShowShowsOneWindowAtATimeAndCloseUIClosesATagsWindows()
    {
        var shown = new List<int>();
        var w = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            w[i] = Dialog();
            int k = i;
            UIQueueShow.AddToQueue(w[i], () => shown.Add(k));
        }
        Assert.Equal(new[] { true, false, false }, w.Select(x => x.activeSelf));
        // DoClose only destroys the window at the end of the frame. Until then the Unity null
        // check still sees the object, and the next window is not yet shown.
        w[0].GetComponent<UITextContent>().DoClose();
        Assert.True(w[0] != null);
        EngineHost.Frame();
        Assert.True(w[0] == null && w[1].activeSelf && !w[2].activeSelf);
        // Clicks the close button of the window that is now showing, w[1].
        EngineHost.Click("Close");
        EngineHost.Frame();
        Assert.True(w[2].activeSelf);
        Assert.Equal(new[] { 0, 1, 2 }, shown);
        // An empty tag still closes the untagged window w[2].
        UIQueueShow.CloseUI("");
        GameObject a = Dialog(), b = Dialog();
        UIQueueShow.AddToQueue(a, tag: "t");
        UIQueueShow.AddToQueue(b, tag: "t");
        // Closing by tag also removes b, which is still queued, so it never shows.
        UIQueueShow.CloseUI("t");
        EngineHost.Frame();
        Assert.True(w[2] == null && a == null && b == null);
    }

    [Fact]
    public void UIQueueShowShowsHigherPriorityFirstAndTurnedBackOnNeitherStacksNorSkips()
    {
        var shown = new List<int>();
        var w = new GameObject[4];
        // While the queue is inactive, windows only pile up. Index 2 is given priority 5 and the
        // others priority 1.
        UIQueueShow.SetActive(false);
        for (int i = 0; i < 4; i++)
        {
            w[i] = Dialog();
            int k = i;
            UIQueueShow.AddToQueue(w[i], () => shown.Add(k), i == 2 ? 5 : 1);
        }
        UIQueueShow.SetActive(true);
        // The second SetActive(true) must not show another window, so only window 2 is on screen.
        UIQueueShow.SetActive(true);
        Assert.Equal(new[] { 2 }, shown);
        for (int i = 0; i < 4; i++)
        {
            // Each round closes the window shown last, letting the next one in. Equal priorities
            // then come out in the order they were added: 0, 1, 3.
            w[shown[^1]].GetComponent<UITextContent>().DoClose();
            EngineHost.Frame();
        }
        Assert.Equal(new[] { 2, 0, 1, 3 }, shown);
    }

    [Fact]
    public void WindowTrackerTellsReceiversByNameWithoutCloneAfterStartBeforeUpdate()
    {
        var receiver = new GameObject("R").AddComponent<Receiver>();
        var shop = Spawn("Shop", g => g.AddComponent<WindowTracker>());
        EngineHost.Frame();
        // The open event uses the name without the clone suffix and is logged before Receiver's
        // first Update.
        Assert.Equal(new[] { "open Shop", "update" }, receiver.Events);
        // The tuples are expected as (true, true) for the open Shop and (false, true) for the
        // never-opened Bag.
        Assert.Equal(((true, true), (false, true)), (WindowTrackerHelper.IsOpening("Shop"), WindowTrackerHelper.IsOpening("Bag")));
        var copy = Object.Instantiate(shop);
        Assert.Equal("Shop", copy.name);
        Object.Destroy(shop);
        Object.Destroy(copy);
        EngineHost.Frame();
        // Each destroyed tracker sends its own close, and both report the name Shop.
        Assert.Equal(2, receiver.Events.Count(e => e == "close Shop"));
        Assert.Equal((false, false), WindowTrackerHelper.IsOpening("Shop"));
    }

    [Fact]
    public void UITextContentSetsTextsConfirmRunsActionThenClosesAndCloseButtonHides()
    {
        var dialog = Dialog();
        bool confirmed = false;
        dialog.GetComponent<UITextContent>().Setup("Title", "Body", "OK", () => confirmed = dialog != null, hideCloseButton: true);
        // The hidden close button does not appear in the screen text. Confirm shows its label
        // "OK".
        Assert.Equal("UITextContent(Clone)\n  Confirm  [image]  [button]\n    Label  \"OK\"\n  Title  \"Title\"\n  Content  \"Body\"\n", EngineHost.ScreenText());
        EngineHost.Click("Confirm");
        EngineHost.Frame();
        // The action sees the dialog still alive; it is gone only after the frame.
        Assert.True(confirmed && dialog == null);
    }

    [Fact]
    public void ScrollFadeBannerFadesWithScrollbarAndShowsHeaderOnceGone()
    {
        var go = new GameObject("Home");
        var bar = go.Child<Scrollbar>("Bar");
        var banner = go.Child<CanvasGroup>("Banner");
        var header = go.Child("HeaderBG");
        go.AddComponent<UIScrollFadeBanner>().Set("scrollbar", bar).Set("banner", banner).Set("headerBG", header).Setup();
        foreach (float v in new[] { 0.9f, 0.5f, 1.2f })
        {
            bar.value = v;
            // Alpha is value^30, with 1 when the value is above 1. For example, 0.9^30 is about
            // 0.042.
            Assert.Equal(v > 1 ? 1 : MathF.Pow(v, 30), banner.alpha, 5);
            // Of the three values, the header shows only at 0.5.
            Assert.Equal(v == 0.5f, header.activeSelf);
        }
    }

    [Fact]
    public void ScrollFadeBannerExIgnoresScrollUntilFirstDragAndCollapsesByContentPosition()
    {
        var go = new GameObject("Shop");
        var scroll = Sized(go.Child<ScrollRect>("Scroll"), 100, 500);
        var content = (RectTransform)Sized(scroll.gameObject.Child<Image>("Content"), 100, 1000).transform;
        scroll.content = content;
        scroll.verticalScrollbar = go.Child<Scrollbar>("Bar");
        var shadow = go.Child("Shadow");
        var logo = go.Child<Image>("Logo");
        var fade = go.AddComponent<UIScrollFadeBannerEx>().Set("scrollbar", scroll.verticalScrollbar).Set("banner", Sized(go.Child<CanvasGroup>("Banner"), 100, 400))
            .Set("scrollRect", scroll).Set("images", new[] { logo }).Set("currencies", new CanvasGroup[0]).Set("shadow", shadow)
            .Set("header", Sized(go.Child<Image>("Header"), 100, 120).transform).Set("content", content);
        fade.Setup();
        // Before the first drag, at 300, the logo alpha stays 1 and the shadow stays off. After
        // the drag, alpha is (1 - y/500)^30, with 500 being the scroll view height: at 280 that is
        // 0.44^30. The shadow shows only at 280.
        foreach (float y in new[] { 300f, 280f, 279f })
        {
            if (y == 280) fade.OnBeginDrag(new PointerEventData());
            content.anchoredPosition = new Vector2(0, y);
            EngineHost.Frame();
            Assert.Equal(y == 280, shadow.activeSelf);
            Assert.Equal(y == 300 ? 1 : MathF.Pow(1 - y / 500, 30), logo.color.a, 5);
        }
    }

    [Fact]
    public void UIWithNoticeShowsAndHidesTheBadgePageAndItsNumber()
    {
        var selecter = new GameObject("Notice").AddComponent<PageSelecter>();
        var off = selecter.gameObject.Child("Off");
        var on = selecter.gameObject.Child("On");
        var number = on.Child<UIText>("Number");
        var notice = selecter.gameObject.AddComponent<UIWithNotice>().Set("_noticeSelecter", selecter).Set("_noticeNumberText", number);
        // The selecter switches to the On page, which holds the number, and shows "3".
        notice.ShowNumberNotice(3);
        Assert.True(on.activeSelf && !off.activeSelf && number.text == "3");
        notice.HideNotice();
        Assert.True(!on.activeSelf && off.activeSelf);
    }

    [Fact]
    public void CaptureScreenBlockerNeedsItsPrefabAndHidesOneSecondAfterTheLastRestrictedKey()
    {
        // Without the prefab registered, Create throws this exact message.
        Assert.Equal("Create secure screen manager failed. Missing prefab", Assert.Throws<Exception>(CaptureScreenBlocker.Create).Message);
        CorePrefabs.Register();
        CaptureScreenBlocker.Create();
        Assert.Null(EngineHost.Find("CaptureScreenBlocker(Clone)/Blocker"));
        EngineHost.PressKey("printScreen");
        EngineHost.Frame();
        var blocker = EngineHost.Find("CaptureScreenBlocker(Clone)/Blocker");
        // Only the instantiated blocker's child was turned on; the prefab's child stays off.
        Assert.False(EngineHost.GetPrefab("ISP/Prefabs/CaptureScreenBlocker").transform.GetChild(0).gameObject.activeSelf);
        EngineHost.Run(0.5f);
        // leftShift also counts as a restricted key, so the hide time restarts 0.5 s after
        // printScreen. 0.8 s later the blocker still shows, and 1.1 s later it is hidden.
        EngineHost.PressKey("leftShift");
        EngineHost.Run(0.8f);
        Assert.True(blocker.activeSelf);
        EngineHost.Run(0.3f);
        Assert.False(blocker.activeSelf);
    }

    [Fact]
    public void BuildAndVersionTextsFollowServerSelectAndApplicationVersion()
    {
        PlayerPrefs.SetInt("SERVER_SELECT", 1);
        var qa = new GameObject("Qa", typeof(BuildReference));
        // BuildReference reads SERVER_SELECT during the frame, so each object keeps the value set
        // just before its frame.
        EngineHost.Frame();
        PlayerPrefs.SetInt("SERVER_SELECT", 3);
        var live = new GameObject("Live", typeof(BuildReference));
        EngineHost.Frame();
        // Server 1 shows the server line and "(editor)", while server 3 shows only the version.
        Assert.Equal($"server = 1\n{Application.version} (editor)", qa.GetComponent<Text>().text);
        Assert.Equal(Application.version, live.GetComponent<Text>().text);
        var version = new GameObject("V").AddComponent<TextGameVersion>().GetComponent<Text>().text;
        Assert.EndsWith(" v" + Application.version, version);
        Assert.True(version.Length > (" v" + Application.version).Length);
    }

    [Fact]
    public void VibrateYamlCheckpointAndFailedHandlerKeepTheirState()
    {
        VibrateManager.DoEnabledVibrate(false);
        // Turning vibration off writes the VibrateOff key, and turning it on deletes the key.
        Assert.True(!VibrateManager.is_vibrate_on && PlayerPrefs.HasKey("VibrateOff"));
        VibrateManager.DoEnabledVibrate(true);
        Assert.True(VibrateManager.is_vibrate_on && !PlayerPrefs.HasKey("VibrateOff"));
        Asset("story.yaml", "start:\n- msg: hi\n");
        Assert.Equal("start:\n- msg: hi\n", YamlHelper.Read(Path.Combine(AssetDir, "story.yaml")));
        Assert.Throws<FileNotFoundException>(() => YamlHelper.Read(Path.Combine(AssetDir, "none.yaml")));
        var checkpoint = new Checkpoint(new[] { new Checkpoint.CheckpointData { storyId = 12, label = "a" } }, 3, 10);
        // UpdateData replaces the old entries. Keys are storyId and label joined by "_".
        checkpoint.UpdateData(new[] { new Checkpoint.CheckpointData { storyId = 12, label = "b" } }, 4, 20);
        Assert.Equal(new[] { "12_b" }, checkpoint.CheckpointDict.Keys);

        var reports = new List<string>();
        Action retry = null;
        int ran = 0;
        var handler = new AddressablesFailedHandler((name, r) => { reports.Add(name); retry = r; });
        handler.AddFailed("a", () => ran += 1);
        handler.AddFailed("b", () => ran += 10);
        // While the first failure waits for its retry, "b" is queued without a report. The retry
        // runs both queued actions, giving 1 + 10 = 11. The next failure, "c", is reported again,
        // and its action waits for its own retry.
        retry();
        handler.AddFailed("c", () => ran += 100);
        Assert.Equal(new[] { "a", "c" }, reports);
        Assert.Equal(11, ran);
    }
}
