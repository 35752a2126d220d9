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

/// <summary>The engine-only parts (issue 2) run in the stand-in engine.</summary>
public class CoreTests : EngineTest
{
    private static GameObject Spawn(Func<GameObject> build)
    {
        EngineHost.RegisterPrefab("test", build);
        return Object.Instantiate(EngineHost.GetPrefab("test"));
    }

    private static GameObject Dialog() => Object.Instantiate(EngineHost.GetPrefab("ISP/Prefabs/UITextContent"));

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
        manager.AddAndReplaceListener(() => calls.Add("first"));
        manager.AddAndReplaceListener(() => calls.Add(EngineHost.Find("BlockingScreen") != null ? "blocked" : "open"));
        manager.SetOnPointerDownAction(() => calls.Add("down"));
        Assert.True(EngineHost.Click("Btn"));
        Assert.Equal(new[] { "down", "blocked" }, calls);
        Assert.NotNull(EngineHost.Find("BlockingScreen"));
        EngineHost.Frame();
        Assert.Null(EngineHost.Find("BlockingScreen"));

        manager.AddAndReplaceListener(() => calls.Add("load"), showLoading: true);
        EngineHost.Click("Btn");
        EngineHost.Run(1);
        Assert.NotNull(EngineHost.Find("UILoading"));
        UILoading.Close();

        manager.Interatable(false);
        EngineHost.Click("Btn");
        Assert.Equal("Btn  [button off]\n", EngineHost.ScreenText());
        Assert.Equal(new[] { "down", "blocked", "down", "load", "down" }, calls);

        var red = new Color(1, 0, 0, 1);
        manager.SetColorTint(new ButtonManager.ColorTintParam { Pressed = red });
        ColorBlock colors = manager.GetComponent<Button>().colors;
        Assert.Equal(red, colors.pressedColor);
        Assert.Equal(ColorBlock.defaultColorBlock.normalColor, colors.normalColor);
    }

    [Fact]
    public void ButtonAnimationTriggererSwitchesTriggerAfterItsDelayAndBack()
    {
        var go = Spawn(() =>
        {
            var g = new GameObject("Play");
            g.AddComponent<ButtonAnimationTriggerer>().Set("switchTo", "Shine").Set("delayBeforeFirstSwitch", 1f).Set("triggerTime", 1f).Set("delayForNextTrigger", 1f);
            return g;
        });
        AnimationTriggers triggers = go.GetComponent<Button>().animationTriggers;
        EngineHost.Run(0.9f);
        Assert.Equal("Normal", triggers.normalTrigger);
        EngineHost.Run(0.2f);
        Assert.Equal("Shine", triggers.normalTrigger);
        Assert.True(go.GetComponent<Animator>().GetBool("Shine"));
        EngineHost.Run(1f);
        Assert.Equal("Normal", triggers.normalTrigger);
        EngineHost.Run(1f);
        Assert.Equal("Shine", triggers.normalTrigger);
    }

    [Fact]
    public void ResizeTextAnimationGrowsTextToTargetAndBack()
    {
        var go = Spawn(() =>
        {
            var g = new GameObject("Badge");
            g.AddComponent<Text>().fontSize = 20;
            g.AddComponent<ResizeTextAnimation>().Set("targetSize", 40f);
            return g;
        });
        var text = go.GetComponent<Text>();
        int max = 0;
        for (int i = 0; i < 90; i++)
        {
            EngineHost.Frame();
            max = Math.Max(max, text.fontSize);
        }
        Assert.InRange(max, 39, 40);
        Assert.InRange(text.fontSize, 20, 21);
    }

    [Fact]
    public void AnimationSoundsPlayTheClipAtAnIndexOnTheirChannel()
    {
        var channel = new AudioMixerGroup { name = "Sfx" };
        var clips = new[] { new AudioClip { name = "a" }, new AudioClip { name = "b" } };
        var go = Spawn(() =>
        {
            var g = new GameObject("Anim");
            g.AddComponent<AnimationPlaySound>().Set("channel", channel).Set("loop", true).Set("audioClip", clips);
            g.AddComponent<AnimationPlaySoundOneShot>().Set("channel", channel).Set("audioClip", clips);
            return g;
        });
        var sound = go.GetComponent<AnimationPlaySound>();
        sound.Play(2);
        Assert.Null(go.GetComponent<AudioSource>());
        sound.Play(1);
        var source = go.GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.loop && source.clip == clips[1] && source.outputAudioMixerGroup == channel);

        go.GetComponent<AnimationPlaySoundOneShot>().PlayOneShot(0);
        var fx = EngineHost.Find("SoundFxPlayer/Sfx").GetComponent<AudioSource>();
        Assert.True(fx.isPlaying && fx.clip == clips[0]);
    }

    [Fact]
    public void AnimationEndRaisesOnEndAndAutoEnableReenablesTheCopysBehaviour()
    {
        var go = Spawn(() =>
        {
            var g = new GameObject("Anim");
            g.AddComponent<AnimationEnd>();
            g.AddComponent<AutoEnable>().Set("behaviour", g.AddComponent<Image>());
            return g;
        });
        int ended = 0;
        go.GetComponent<AnimationEnd>().OnEnd += () => ended++;
        go.SendMessage("OnAnimationEnd");
        Assert.Equal(1, ended);
        var image = go.GetComponent<Image>();
        image.enabled = false;
        EngineHost.Frame();
        Assert.True(image.enabled);
    }

    [Fact]
    public void TextHelperBreaksAtMeasuredWidthKeepingTagsAndLimits()
    {
        Assert.Equal("<b>hello</b><b> </b><b>world</b>\nfoo bar", TextHelper.GetArrangeText("<b>hello world</b> foo bar", 120, null, 20, FontStyle.Normal, 1, false));
        Assert.Equal("one two th...", TextHelper.GetArrangeText("one two three four five six", 100, null, 10, FontStyle.Normal, 1, false, true, 1));
        var noLimit = new TextHelper.ArrangeTextOption();
        var oneLine = new TextHelper.ArrangeTextOption { HaveLimitLine = true, LimitLine = 1 };
        Assert.Equal("aaa \nbbb \nccc", TextHelper.GetArrangeTextTMP("aaa bbb ccc", 60, null, 20, null, 1, false, noLimit));
        Assert.Equal("aaa \nbbb ccc", TextHelper.GetArrangeTextTMP("aaa bbb ccc", 60, null, 20, null, 1, false, oneLine));
        Assert.Equal("<b>hi</b>", TextHelper.AddTextStyle("hi", "bold"));
        Assert.Equal("<size=150%>hi</size>", TextHelper.AddTextStyle("hi", "size=big"));
        Assert.Equal("hi", TextHelper.AddTextStyle("hi", "plain"));
        Assert.Equal(new[] { "    a", "    b" }, TextHelper.GetMessageInLightNovelFormat("a\n b "));
    }

    [Fact]
    public void WordCutWrapsItsMessageAndRewrapsWhenTheWidthChanged()
    {
        var root = Spawn(() =>
        {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            var text = canvas.Child<Text>("Message");
            text.fontSize = 20;
            var rect = (RectTransform)text.transform;
            rect.sizeDelta = new Vector2(120, 40);
            text.gameObject.AddComponent<WordCut>().Set("_Text", text).Set("_TargetRect", rect);
            return canvas;
        });
        var cut = root.GetComponentInChildren<WordCut>();
        cut.SetMessage("hello world foo bar");
        Assert.Equal("hello world\nfoo bar", cut.GetText);
        ((RectTransform)cut.transform).sizeDelta = new Vector2(200, 40);
        EngineHost.Frame();
        Assert.Equal("hello world foo bar", cut.GetText);
    }

    [Fact]
    public void UIQueueShowShowsOneWindowAtATimeAndCloseUIClosesATagsWindows()
    {
        CorePrefabs.Register();
        var shown = new List<int>();
        var w = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            w[i] = Dialog();
            int k = i;
            UIQueueShow.AddToQueue(w[i], () => shown.Add(k));
        }
        Assert.Equal(new[] { true, false, false }, w.Select(x => x.activeSelf));
        w[0].GetComponent<UITextContent>().DoClose();
        Assert.True(w[0] != null);
        EngineHost.Frame();
        Assert.True(w[0] == null);
        Assert.Equal(new[] { true, false }, w.Skip(1).Select(x => x.activeSelf));
        EngineHost.Click("Close");
        EngineHost.Frame();
        Assert.True(w[2].activeSelf);
        Assert.Equal(new[] { 0, 1, 2 }, shown);
        UIQueueShow.CloseUI("");

        var a = Dialog();
        var b = Dialog();
        UIQueueShow.AddToQueue(a, tag: "t");
        UIQueueShow.AddToQueue(b, tag: "t");
        UIQueueShow.CloseUI("t");
        EngineHost.Frame();
        Assert.True(w[2] == null && a == null && b == null);
    }

    [Fact]
    public void WindowTrackerTellsReceiversByNameWithoutCloneAfterStartBeforeUpdate()
    {
        var receiver = new GameObject("R").AddComponent<Receiver>();
        var shop = Spawn(() => new GameObject("Shop", typeof(WindowTracker)));
        Assert.Equal("Shop", shop.name);
        EngineHost.Frame();
        Assert.Equal(new[] { "open Shop", "update" }, receiver.Events);
        Assert.Equal((true, true), WindowTrackerHelper.IsOpening("Shop"));
        Assert.Equal((false, true), WindowTrackerHelper.IsOpening("Bag"));

        var copy = Object.Instantiate(shop);
        Assert.Equal("Shop", copy.name);
        Object.Destroy(shop);
        Object.Destroy(copy);
        EngineHost.Frame();
        Assert.Equal(2, receiver.Events.Count(e => e == "close Shop"));
        Assert.Equal((false, false), WindowTrackerHelper.IsOpening("Shop"));
    }

    [Fact]
    public void UITextContentSetsTextsConfirmRunsActionThenClosesAndCloseButtonHides()
    {
        CorePrefabs.Register();
        var dialog = Dialog();
        bool confirmed = false;
        dialog.GetComponent<UITextContent>().Setup("Title", "Body", "OK", () => confirmed = dialog != null, hideCloseButton: true);
        string screen = EngineHost.ScreenText();
        Assert.Contains("Title  \"Title\"", screen);
        Assert.Contains("Content  \"Body\"", screen);
        Assert.Contains("Label  \"OK\"", screen);
        Assert.DoesNotContain("Close", screen);
        EngineHost.Click("Confirm");
        Assert.True(confirmed);
        EngineHost.Frame();
        Assert.True(dialog == null);
    }

    [Fact]
    public void ScrollFadeBannerFadesWithScrollbarAndShowsHeaderOnceGone()
    {
        var go = new GameObject("Home");
        var bar = go.Child<Scrollbar>("Bar");
        var banner = go.Child<CanvasGroup>("Banner");
        var header = go.Child("HeaderBG");
        go.AddComponent<UIScrollFadeBanner>().Set("scrollbar", bar).Set("banner", banner).Set("headerBG", header).Setup();
        Assert.False(header.activeSelf);
        bar.value = 0.9f;
        Assert.Equal(MathF.Pow(0.9f, 30), banner.alpha, 5);
        Assert.False(header.activeSelf);
        bar.value = 0.5f;
        Assert.True(header.activeSelf);
        bar.value = 1.2f;
        Assert.Equal(1f, banner.alpha);
    }

    [Fact]
    public void ScrollFadeBannerExIgnoresScrollUntilFirstDragAndCollapsesByContentPosition()
    {
        var go = new GameObject("Shop");
        var scroll = go.Child<ScrollRect>("Scroll");
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(100, 500);
        var content = (RectTransform)scroll.gameObject.Child("Content").transform;
        content.sizeDelta = new Vector2(100, 1000);
        scroll.content = content;
        scroll.verticalScrollbar = go.Child<Scrollbar>("Bar");
        var banner = go.Child<CanvasGroup>("Banner");
        ((RectTransform)banner.transform).sizeDelta = new Vector2(100, 400);
        var header = (RectTransform)go.Child("Header").transform;
        header.sizeDelta = new Vector2(100, 120);
        var shadow = go.Child("Shadow");
        var logo = go.Child<Image>("Logo");
        var fade = go.AddComponent<UIScrollFadeBannerEx>().Set("scrollbar", scroll.verticalScrollbar).Set("banner", banner)
            .Set("headerBG", go.Child("HeaderBG")).Set("scrollRect", scroll).Set("images", new[] { logo })
            .Set("currencies", new[] { go.Child<CanvasGroup>("Coins") }).Set("shadow", shadow).Set("header", header).Set("content", content);
        fade.Setup();
        content.anchoredPosition = new Vector2(0, 300);
        EngineHost.Frame();
        Assert.Equal(1f, logo.color.a);
        Assert.False(shadow.activeSelf);
        fade.OnBeginDrag(new PointerEventData());
        content.anchoredPosition = new Vector2(0, 280);
        EngineHost.Frame();
        Assert.True(shadow.activeSelf);
        Assert.Equal(MathF.Pow(1 - 280 / 500f, 30), logo.color.a, 5);
        content.anchoredPosition = new Vector2(0, 279);
        EngineHost.Frame();
        Assert.False(shadow.activeSelf);
    }

    [Fact]
    public void UIWithNoticeShowsAndHidesTheBadgePageAndItsNumber()
    {
        var go = new GameObject("Mission");
        var selecter = go.Child<PageSelecter>("Notice");
        var off = selecter.gameObject.Child("Off");
        var on = selecter.gameObject.Child("On");
        var number = on.Child<UIText>("Number");
        var notice = go.AddComponent<UIWithNotice>().Set("_noticeSelecter", selecter).Set("_noticeNumberText", number);
        notice.ShowNumberNotice(3);
        Assert.True(on.activeSelf && !off.activeSelf);
        Assert.Equal("3", number.text);
        notice.HideNotice();
        Assert.True(!on.activeSelf && off.activeSelf);
    }

    [Fact]
    public void CaptureScreenBlockerNeedsItsPrefabAndHidesOneSecondAfterTheLastRestrictedKey()
    {
        Assert.Equal("Create secure screen manager failed. Missing prefab", Assert.Throws<Exception>(CaptureScreenBlocker.Create).Message);
        CorePrefabs.Register();
        CaptureScreenBlocker.Create();
        var blocker = EngineHost.Find("CaptureScreenBlocker(Clone)/Blocker");
        Assert.Null(blocker);
        EngineHost.PressKey("printScreen");
        EngineHost.Frame();
        blocker = EngineHost.Find("CaptureScreenBlocker(Clone)/Blocker");
        Assert.NotNull(blocker);
        Assert.False(EngineHost.GetPrefab("ISP/Prefabs/CaptureScreenBlocker").transform.GetChild(0).gameObject.activeSelf);
        EngineHost.Run(0.5f);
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
        var qa = new GameObject("Qa").AddComponent<BuildReference>();
        EngineHost.Frame();
        Assert.Equal($"server = 1\n{Application.version} (editor)", qa.GetComponent<Text>().text);
        PlayerPrefs.SetInt("SERVER_SELECT", 3);
        var live = new GameObject("Live").AddComponent<BuildReference>();
        EngineHost.Frame();
        Assert.Equal(Application.version, live.GetComponent<Text>().text);
        Assert.Equal("BuzzDe v" + Application.version, new GameObject("V").AddComponent<TextGameVersion>().GetComponent<Text>().text);
    }

    [Fact]
    public void VibrateYamlCheckpointAndFailedHandlerKeepTheirState()
    {
        VibrateManager.DoEnabledVibrate(false);
        Assert.True(!VibrateManager.is_vibrate_on && PlayerPrefs.HasKey("VibrateOff"));
        VibrateManager.DoEnabledVibrate(true);
        Assert.True(VibrateManager.is_vibrate_on && !PlayerPrefs.HasKey("VibrateOff"));

        Asset("story.yaml", "start:\n- msg: hi\n");
        Assert.Equal("start:\n- msg: hi\n", YamlHelper.Read(Path.Combine(AssetDir, "story.yaml")));
        Assert.Throws<FileNotFoundException>(() => YamlHelper.Read(Path.Combine(AssetDir, "none.yaml")));

        var checkpoint = new Checkpoint(new[] { new Checkpoint.CheckpointData { storyId = 12, label = "a" } }, 3, 10);
        checkpoint.UpdateData(new[] { new Checkpoint.CheckpointData { storyId = 12, label = "b" } }, 4, 20);
        Assert.Equal(new[] { "12_b" }, checkpoint.CheckpointDict.Keys);
        var twice = new[] { new Checkpoint.CheckpointData { storyId = 1, label = "x" }, new Checkpoint.CheckpointData { storyId = 1, label = "x" } };
        Assert.Throws<ArgumentException>(() => checkpoint.UpdateData(twice, 1, 1));

        var reports = new List<string>();
        Action retry = null;
        int ran = 0;
        var handler = new AddressablesFailedHandler((name, r) => { reports.Add(name); retry = r; });
        handler.AddFailed("a", () => ran += 1);
        handler.AddFailed("b", () => ran += 10);
        retry();
        handler.AddFailed("c", () => ran += 100);
        Assert.Equal(new[] { "a", "c" }, reports);
        Assert.Equal(11, ran);
    }
}
