/*
 * Exercises the story rules outside of playback: the Decoder for each mode, scene rebuilding in
 * NovelCommand, label lookup in LocalStoryHelper, conditions and updates in StoryConditionHelper,
 * ParallelLoader's wait and the fallbacks in AssetsConfig. The constructor clears
 * StoryConditionHelper's static state so that variables set in one test do not carry into another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RoomCommand;
using Xunit;

public class StoryRuleTests : EngineTest
{
    public StoryRuleTests()
    {
        StoryConditionHelper.Clear();
    }

    [Fact]
    public void EachDecoderKnowsItsOwnKeywordsPlusTheSharedOnesAndNamesAnUnknownOne()
    {
        Assert.IsType<ChatMessageCommand>(Decoder.ChatDecode("- chat: {avatar: me, text: hi}", x => x).Single());
        Assert.IsType<LightNovelMessageCommand>(Decoder.LightNovelDecode("- text: hi", x => x).Single());
        Assert.IsType<GotoCommand>(Decoder.ChatDecode("- goto: a", x => x).Single());
        // Chat decoding rejects bg and novel decoding rejects chat, and each error names the
        // keyword, while goto is accepted by both.
        Assert.Contains("bg", Assert.Throws<FormatException>(() => Decoder.ChatDecode("- bg: forest", x => x)).Message);
        Assert.Contains("chat", Assert.Throws<FormatException>(() => Decoder.NovelDecode("- chat: hi", x => x)).Message);
    }

    [Fact]
    public void NovelValuesAreScalarsOrArgumentsByNameAndMessagesGoThroughTheFunction()
    {
        // The message function is applied to msg text and to a choice's override_msg, which is how
        // $player becomes the replacement name in both asserts.
        var c = Decoder.NovelDecode(
            "- msg: {name: girl01, text: hi $player}\n" +
            "- char: {name: girl01, position: right, act: smile, transition: fade}\n" +
            "- ask: {name: girl01, choices: [{choice: Stay, override_msg: 'I stay, $player', cost: 2, goto: [b], update: [x+1]}]}\n" +
            "- music:\n- shake: me\n- end\n",
            m => m.Replace("$player", "Kai"));
        var msg = (NovelMessageCommand)c[0];
        Assert.Equal(("girl01", "hi Kai"), (msg.Character, msg.Message));
        var ch = (NovelCharacterCommand)c[1];
        Assert.Equal((NovelCharacterCommand.Position.Right, "smile", "fade"), (ch.PositionSlot, ch.Act, ch.Transition));
        var choice = ((NovelChoiceCommand)c[2]).Choice.Single();
        Assert.Equal(("Stay", "I stay, Kai", 2, "b", "x+1"), (choice.Choice, choice.OverrideMessage, choice.Cost, choice.Goto.Single(), choice.Update.Single()));
        // music with no value gives an empty MusicCommand rather than an error.
        Assert.True(((MusicCommand)c[3]).IsEmpty);
        Assert.Equal(ShakeCommand.Position.Me, ((ShakeCommand)c[4]).Shake);
        Assert.IsType<EndRoomCommand>(c[5]);
    }

    [Fact]
    public void TheSceneIsWhatTheAssignedCommandsLeaveInPlace()
    {
        var scene = new NovelCommand();
        foreach (var c in Decoder.NovelDecode(
            "- bg: a\n- char: {name: g1, position: left}\n- char: {name: g2, position: right}\n- msg: one\n" +
            "- bg: b\n- char: {name: empty, position: left}\n- music: m\n- msg: two\n- music: empty\n- cg: c\n- hide\n", x => x))
        {
            scene.AssignCommand(c);
        }

        // Nothing is returned until SetupCommand builds the list.
        Assert.Empty(scene.GetCommand());
        scene.SetupCommand();
        var cmds = scene.GetCommand();
        // Traced: bg b replaces a, the empty left character clears g1, music empty clears m, and
        // after hide no message remains, which leaves b, c and g2 in that order.
        Assert.Equal(new[] { "BGCommand b", "CGCommand c", "NovelCharacterCommand g2" }, cmds.Select(Describe));

        // A message assigned after a setup comes out last after the next SetupCommand.
        scene.AssignCommand(new NovelMessageCommand("three", null, null));
        scene.SetupCommand();
        Assert.Equal("NovelMessageCommand three", Describe(scene.GetCommand().Last()));
    }

    /// <summary>
    /// Names a command by its type plus its key field, or by its type alone for other kinds, so
    /// lists can be compared as strings.
    /// </summary>
    static string Describe(ICommand c) => c.GetType().Name + " " + c switch
    {
        BGCommand b => b.BG,
        CGCommand cg => cg.CG,
        NovelCharacterCommand ch => ch.Character,
        NovelMessageCommand m => m.Message,
        _ => "",
    };

    [Fact]
    public void UntilAskRunsAcrossLabelsAndStopsAfterTheFirstChoice()
    {
        string path = Path.Combine(AssetDir, "story.yaml");
        File.WriteAllText(path, "a:\n- msg: one\nb:\n- msg: two\n- ask: {choices: [{choice: x}]}\n- msg: three\nc:\n- msg: four\n");
        LocalStoryHelper.Load(path);

        // Labels keep file order. Reading from a crosses into b and stops after the ask, giving
        // one, two and the choice; c gives its single message, and an unknown label gives nothing.
        Assert.Equal(new[] { "a", "b", "c" }, LocalStoryHelper.Labels);
        var fromA = LocalStoryHelper.GetCommandUntilAskFromLabel("a");
        Assert.Equal(3, fromA.Length);
        Assert.IsType<NovelChoiceCommand>(fromA[2]);
        Assert.Single(LocalStoryHelper.GetCommandUntilAskFromLabel("c"));
        Assert.Empty(LocalStoryHelper.GetCommandUntilAskFromLabel("nowhere"));

        File.WriteAllText(path, "a:\n- msg: one\nb:\n- dance: now\n");
        // A bad command under any label makes Load fail.
        Assert.Contains("dance", Assert.Throws<FormatException>(() => LocalStoryHelper.Load(path)).Message);
    }

    [Fact]
    public void ConditionsReadTheVariablesThatUpdatesSet()
    {
        // An unset variable reads as 0, so the bare name is false and == 0 is true.
        Assert.False(StoryConditionHelper.CheckCondition("met"));
        Assert.True(StoryConditionHelper.CheckCondition("met == 0"));
        // Traced: met=3 sets 3, met+2 makes 5 and love-1 makes -1; these calls together with the
        // malformed condition below produce exactly two Error logs.
        StoryConditionHelper.ApplyUpdates(new[] { "met=3", "met+2", "love-1", "bad entry" });
        StoryConditionHelper.ApplyUpdates(null);

        Assert.True(StoryConditionHelper.CheckCondition("met"));
        Assert.True(StoryConditionHelper.CheckCondition("met >= 5"));
        Assert.False(StoryConditionHelper.CheckCondition("met > 5"));
        Assert.True(StoryConditionHelper.CheckCondition("love < 0"));
        Assert.True(StoryConditionHelper.CheckCondition("love != 0"));
        Assert.False(StoryConditionHelper.CheckCondition("met is high"));
        Assert.Equal(2, UnityEngine.EngineHost.Logs.Count(l => l.StartsWith("Error")));

        // The first entry whose condition holds wins: love is -1, so a fails and met == 5 gives b.
        // In the second list neither condition holds and c, the last entry's label, is still
        // returned.
        Assert.Equal("b", new GotoWithConditionCommand(new List<string> { "a if love > 0", "b if met == 5", "c" }).GetLabel());
        Assert.Equal("c", new GotoWithConditionCommand(new List<string> { "a if love > 0", "c if love > 0" }).GetLabel());
    }

    [Fact]
    public void TheWaitRunsOnceAfterEveryProxyAnswered()
    {
        int done = 0;
        var loader = new ParallelLoader();
        var first = loader.NewCallbackProxy<string>(null);
        var second = loader.NewCallbackProxy<string>(null);
        loader.Wait(() => done++);
        // A repeated answer from the same proxy does not stand in for the second proxy, so done
        // stays 0.
        first("x");
        first("x");
        Assert.Equal(0, done);
        second("y");
        Assert.Equal(1, done);

        var empty = new ParallelLoader();
        // With no proxies, Wait runs the callback at once.
        empty.Wait(() => done++);
        Assert.Equal(2, done);

        var answeredBefore = new ParallelLoader();
        answeredBefore.NewCallbackProxy<int>(null)(1);
        // If every proxy answered before Wait, the callback runs inside Wait.
        answeredBefore.Wait(() => done++);
        Assert.Equal(3, done);
    }

    [Fact]
    public void TheAssetsConfigFallsBackToTheNameItIsAskedFor()
    {
        var config = AssetsConfig.Parse("characters:\n  girl01: {have_animation: false}\navatars:\n  boy: {sprite: face}\n");
        Assert.Equal(("girl01", false), (config.GetCharacterData("girl01").Model, config.GetCharacterData("girl01").HaveAnimation));
        // An unknown character falls back to its own name as the model, with HaveAnimation true;
        // an unknown avatar's sprite is its own name.
        Assert.Equal(("stranger", true), (config.GetCharacterData("stranger").Model, config.GetCharacterData("stranger").HaveAnimation));
        Assert.Equal(("face", "girl01"), (config.GetAvatarData("boy").Sprite, config.GetAvatarData("girl01").Sprite));
        // With no animate_stickers section, wave is not an animated sticker for boy.
        Assert.False(config.IsAnimateSticker(config.GetAnimateSticker("boy", null), "wave"));
    }
}
