/*
 * Plays story scripts written to story.yaml through StoryMode, which reports each line it produces
 * into a list that the tests wait on and compare. Open registers the requested assets plus a story
 * config, writes the script and builds the mode. RunUntilLine runs the host until a given line
 * appears and returns the game time that passed, which lets tests check delays and fades. The
 * tests cover command order and label jumps, history rebuilding, skipping, the room preloader and
 * faulty scripts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryPlayTests : EngineTest
{
    /// <summary>
    /// Sink passed to StoryMode; every assertion reads this list.
    /// </summary>
    readonly List<string> lines = new List<string>();

    StoryMode Open(string story, params string[] assets)
    {
        Assets(assets);
        string path = Path.Combine(AssetDir, "story.yaml");
        File.WriteAllText(path, story);
        return new StoryMode(path, lines.Add);
    }

    void Assets(string[] assets)
    {
        foreach (string asset in assets)
        {
            Asset("External/story/" + asset);
        }

        // The config names girl01 without animation, a boy avatar with sprite boy-face, a wave
        // sticker, a heart frame and a star bubble decoration, all of which the preloader test
        // looks up.
        Asset("External/story/configs/story", "characters:\n  girl01: {have_animation: false, action: [smile]}\n" +
            "avatars:\n  boy: {sprite: boy-face}\nanimate_stickers:\n  boy: [wave]\nchat_frame_objects: [heart]\n" +
            "chat_theme: {bubbles: {me_bubble: {decoration: {top_left: star}}}}\n");
    }

    float RunUntilLine(string line)
    {
        float start = Time.time;
        // Fails with all lines so far, joined by " | ", if the line does not appear within 3; the
        // Time.time difference shows how long the story took to reach it.
        Assert.True(EngineHost.RunUntil(() => lines.Contains(line), 3), string.Join(" | ", lines));
        return Time.time - start;
    }

    [Fact]
    public void AStoryPlaysItsCommandsAndContinuesAtTheChosenLabel()
    {
        var mode = Open("start:\n- bg: forest\n- char: {name: girl01, position: left, act: smile, transition: fade}\n" +
            "- music: theme\n- sound: door\n- cg: sunset\n- image: map\n- msg: {name: girl01, text: Hi}\n- delay: 2\n- shake: right\n- hide\n" +
            "- ask: {choices: [{choice: Go, goto: [next if met, other], update: [met=1]}, {choice: Stay}]}\n" +
            "other:\n- msg: wrong\nnext:\n- fg: gate\n- checkpoint\n- msg: after\n",
            "bg/forest", "character/template", "character/girl01-smile", "bgm/theme", "sound/door", "cg/sunset", "minicg/map", "bg/gate");
        mode.Play("start");

        RunUntilLine("Image map");
        // The character enters with a fade, so at least FadeSeconds pass before the message.
        Assert.True(RunUntilLine("girl01: Hi") >= StoryMode.FadeSeconds);
        Assert.Equal(new[] { "BG forest", "Character Left girl01 smile fade", "Music theme", "Sound door", "CG sunset", "Image map", "girl01: Hi" }, lines);
        // Running on without Next adds nothing, which shows the story waits on a message.
        EngineHost.Run(1);
        Assert.Equal("girl01: Hi", lines.Last());

        mode.Player.Next();
        // delay: 2 holds playback for at least 2 before the shake.
        Assert.True(RunUntilLine("Shake Right") >= 2);
        RunUntilLine("Choice: 1) Go 2) Stay");
        Assert.Contains("Hide message", lines);
        // Choosing 1 applies met=1 before the goto is checked, so "next if met" holds and playback
        // jumps to next, skipping other.
        mode.Command("choose", new[] { "1" });
        RunUntilLine("Save checkpoint?");
        // checkpoint ends the story with a save prompt, so "after" is never shown.
        Assert.Equal(new[] { "FG gate", "End", "Save checkpoint?" }, lines.Skip(lines.Count - 3));
        Assert.True(mode.Player.IsEnd);
        EngineHost.Run(1);
        Assert.DoesNotContain("after", lines);
        Assert.DoesNotContain("wrong", lines);
    }

    [Fact]
    public void HistoryRebuildsTheSceneBeforeTheDialogThatFollows()
    {
        var mode = Open("start:\n- msg: Now\n", "bg/hall", "character/template", "character/girl01-smile");
        // Replaying history keeps only the final background and character and shows the last
        // message; both earlier messages go to History, and the girl01 line is prefixed with its
        // name.
        mode.Player.AddHistoryCommand("- bg: old\n- char: {name: girl01, position: left, act: smile}\n- msg: {name: girl01, text: Before}\n- bg: hall\n- msg: Earlier\n");
        mode.Play("start");

        RunUntilLine("Earlier");
        Assert.Equal(new[] { "BG hall", "Character Left girl01 smile", "Earlier" }, lines);
        Assert.Equal(new[] { "girl01: Before", "Earlier" }, mode.History);
        mode.Player.Next();
        RunUntilLine("Now");
    }

    [Fact]
    public void SkippingRunsThroughDelaysSoundsAndFadesButHoldsForATransition()
    {
        var mode = Open("start:\n- msg: a\n- delay: 5\n- sound: door\n- image: map\n- msg: b\n- ask: {choices: [{choice: x}]}\n", "sound/door", "minicg/map");
        mode.Play("start");
        RunUntilLine("a");

        // While a character transition is flagged, skip only reports "Skip on" and does not
        // advance.
        VNCharacterTransition.isTransitioning = true;
        mode.Command("skip", new string[0]);
        EngineHost.Run(1);
        Assert.Equal("Skip on", lines.Last());
        VNCharacterTransition.isTransitioning = false;

        // After the flag clears, the 5-long delay is skipped so the choice arrives in under 2, the
        // door sound line is never shown and timeScale is back at 1.
        Assert.True(RunUntilLine("Choice: 1) x") < 2);
        Assert.DoesNotContain("Sound door", lines);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ThePreloaderLoadsWhatNovelChatAndLightNovelCodesName()
    {
        Assets(new[] { "avatar/boy-face", "chat/default-me", "chat/heart", "sticker/wave", "bg/forest",
            "character/template", "character/girl01-smile", "cg/page1", "chat/bubble-decoration/star" });
        var preloader = new RoomResourcePreloader(AssetLoadingTests.NewRemoteLoader(), AssetsConfig.Parse(File.ReadAllText(Path.Combine(AssetDir, "External/story/configs/story.txt"))), "boy");
        var events = new List<string>();
        preloader.OnLoading += () => events.Add("loading");
        preloader.OnLoaded += () => events.Add("loaded");

        RoomResourcePreloadHelper.PreloadChat(preloader, () => events.Add("done"), "- chat: {avatar: me, text: hi, frame: heart}\n- sticker: {avatar: me, sticker: wave}\n");
        // PreloadChat reports loading at once; loaded and done come only after the host runs.
        Assert.Equal(new[] { "loading" }, events);
        Assert.True(EngineHost.RunUntil(() => events.Contains("done")));
        Assert.Equal(new[] { "loading", "loaded", "done" }, events);
        RoomResourcePreloadHelper.PreloadNovel(preloader, null, "- bg: forest\n- char: {name: girl01, position: left, act: smile}\n");
        RoomResourcePreloadHelper.PreloadLightNovel(preloader, null, "- img: {image: page1, width: 300}\n");
        preloader.LoadChatBubbleDecors();
        EngineHost.Run(0.5f);

        Assert.NotNull(preloader.Get<Sprite>("Avatar", "boy"));
        Assert.NotNull(preloader.Get<GameObject>("Frame", "default-me"));
        Assert.NotNull(preloader.Get<GameObject>("Frame", "heart"));
        Assert.NotNull(preloader.Get<GameObject>("Sticker", "wave"));
        Assert.NotNull(preloader.Get<Sprite>("BG", "forest"));
        // girl01's character object is the template prefab, and its act sprite is keyed
        // girl01-smile.
        Assert.Equal("template", preloader.Get<GameObject>("Character", "girl01").name);
        Assert.NotNull(preloader.Get<Sprite>("Act", "girl01-smile"));
        Assert.NotNull(preloader.Get<Sprite>("Image", "page1"));
        Assert.NotNull(preloader.Get<Sprite>("TopLeft", "star"));
    }

    [Fact]
    public void AStoryMistakeFailsOrGoesOnAsWritten()
    {
        // An unknown command fails at Open with its name in the message, while a goto to a missing
        // label is passed over and the script continues.
        Assert.Contains("dance", Assert.Throws<FormatException>(() => Open("start:\n- dance: now\n")).Message);

        var mode = Open("start:\n- goto: nowhere\n- msg: still here\n- end\n");
        mode.Play("start");
        RunUntilLine("still here");
        mode.Player.Next();
        RunUntilLine("End");
    }
}
