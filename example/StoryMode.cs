/*
 * Plays a story file through NovelPlayer and turns each player callback into a printed line. The
 * constructor loads the file, resets the story conditions, opens the external catalog and reads
 * its config into a RoomResourcePreloader. It runs frames until that preloader exists and every
 * label's commands are preloaded; only then does it build the player. Play queues a label's
 * commands and starts the player on a bare MonoBehaviour, which also hosts the fade waits. Offered
 * choices stay in a field until the choose command takes one. Skipping means the time scale is
 * above 1, which both the player and the message callback read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dml.AddressableAssets;
using Resource;
using UnityEngine;

/// <summary>
/// `story FILE [LABEL]`: the novel scene's part around NovelPlayer. Loads the story file, builds the
/// preloader over the assets server (the external catalog "story") and its config, prints every
/// callback as a line and takes next, choose N and skip.
/// </summary>
public class StoryMode
{
    /// <summary>The external catalog, and the name of the config in it.</summary>
    public const string Catalog = "story";
    /// <summary>
    /// Fade waits this long in scaled time, so at the skip speed of 8 the wait lasts 1/16 of a
    /// second.
    /// </summary>
    public const float FadeSeconds = 0.5f;

    public NovelPlayer Player { get; }
    /// <summary>
    /// Set inside the config callback, which is what ends the constructor's first wait.
    /// </summary>
    public RoomResourcePreloader Preloader { get; private set; }
    /// <summary>The backlog: every message logged, "name: text".</summary>
    public List<string> History { get; } = new List<string>();

    readonly Action<string> print;
    readonly MonoBehaviour runner;
    /// <summary>
    /// Filled by the config callback; character lines read their model name from it.
    /// </summary>
    AssetsConfig config;
    /// <summary>
    /// Empty until a choice is shown and again after one is taken, so a choose at any other time
    /// prints "no such choice".
    /// </summary>
    RoomCommand.ChoiceData[] choices = new RoomCommand.ChoiceData[0];

    public static int Run(string[] args)
    {
        var mode = new StoryMode(args[1], Console.WriteLine);
        // The label is args[2] when given, otherwise the file's first label.
        mode.Play(args.Length > 2 ? args[2] : LocalStoryHelper.Labels.FirstOrDefault());
        Host.Loop(mode.Command);
        return 0;
    }

    /// <summary>
    /// Runs frames until the assets server has answered with the config.
    /// </summary>
    public StoryMode(string file, Action<string> print)
    {
        this.print = print;
        LocalStoryHelper.Load(file);
        StoryConditionHelper.Clear();
        var addressables = new Addressables();
        var external = new AddressableExHelper(addressables, Catalog);
        external.Initialize((status, retry) =>
        {
            // A catalog that fails to open stops the mode; the retry argument is not used.
            if (status != Status.Success)
            {
                throw new InvalidOperationException("assets catalog not found: " + Catalog);
            }

            var loader = new RemoteAssetsLoader(external, addressables);
            loader.LoadConfigs(Catalog, text =>
            {
                // A missing text asset passes null to Parse, which gives a config that lists
                // nothing.
                config = AssetsConfig.Parse(text?.text);
                // Preloader is assigned last, so the wait below cannot end before config is set.
                Preloader = new RoomResourcePreloader(loader, config);
            });
        });
        EngineHost.RunUntil(() => Preloader != null);

        // The scene's loading step: every label's assets, so a goto needs no loading.
        bool loaded = false;
        // Distinct drops commands shared between labels, so each is preloaded once; the wait ends
        // when the preloader calls back.
        Preloader.Preload(LocalStoryHelper.Labels.SelectMany(LocalStoryHelper.GetCommandUntilAskFromLabel).Distinct().ToList(), () => loaded = true);
        EngineHost.RunUntil(() => loaded);

        // Later preloads from the player go through the same preloader. Messages are logged to
        // History in the same form they are printed, message text passes through unchanged, and
        // the player skips whenever skip has raised the time scale.
        var function = new NovelPlayer.Function
        {
            PreloadResourceFunc = (commands, done) => Preloader.Preload(commands, done),
            LogMessage = (name, message, overrideName) => History.Add(Said(name, message, overrideName)),
            ExcuteFunctionInMessageFunc = message => message,
            IsSkip = () => Time.timeScale > 1f,
        };
        Player = new NovelPlayer(function, Callbacks(), null);
        // Only a host for coroutines: Play starts the player on it, and Fade starts its waits on
        // it.
        runner = new GameObject("Story").AddComponent<StoryRunner>();
    }

    /// <summary>
    /// Starts the player on the commands from the label (once; history goes in before).
    /// </summary>
    public void Play(string label)
    {
        // The commands are queued before Start, so the player has them when it begins.
        Player.AddDialogCommand(LocalStoryHelper.GetCommandUntilAskFromLabel(label).ToList());
        Player.Start(runner);
    }

    /// <summary>
    /// The mode's stdin commands: next, choose N (its updates, then its goto), skip (toggles).
    /// </summary>
    public bool Command(string cmd, string[] args)
    {
        switch (cmd)
        {
            case "next":
                Player.Next();
                return true;
            case "choose":
                // A missing or non-numeric N becomes 0 and fails the range check. N counts from 1,
                // so with three choices "choose 2" takes choices[1].
                int n = args.Length > 0 && int.TryParse(args[0], out int i) ? i : 0;
                if (n < 1 || n > choices.Length)
                {
                    print("no such choice");
                    return true;
                }

                var choice = choices[n - 1];
                // Cleared before the updates run, so the same choice cannot be taken twice.
                choices = new RoomCommand.ChoiceData[0];
                StoryConditionHelper.ApplyUpdates(choice.Update);
                // A choice with no goto only applies its updates; one with a goto queues a single
                // conditional goto over its targets.
                if (choice.Goto != null)
                {
                    Player.AddDialogCommand(new List<RoomCommand.ICommand> { new RoomCommand.GotoWithConditionCommand(choice.Goto.ToList()) });
                }

                return true;
            case "skip":
                // Toggles between speeds 1 and 8; the message printed next reads the time scale
                // after the change.
                Utility.SetGameSpeed(Time.timeScale > 1f ? 1 : 8);
                print(Time.timeScale > 1f ? "Skip on" : "Skip off");
                // Skipping reads on past the message on screen too.
                if (Time.timeScale > 1f)
                {
                    Player.Next();
                }
                return true;
        }

        return false;
    }

    NovelPlayer.Callback Callbacks()
    {
        return new NovelPlayer.Callback
        {
            SetBGCallback = (key, name) => print("BG " + Shown<Sprite>(key, name)),
            RemoveBGCallback = () => print("BG none"),
            SetFGCallback = (key, name) => print("FG " + Shown<Sprite>(key, name)),
            RemoveFGCallback = () => print("FG none"),
            SetFGMiniCallback = (key, name) => print("FGMini " + Shown<Sprite>(key, name)),
            RemoveFGMiniCallback = () => print("FGMini none"),
            SetCGCallback = (key, name, fade, sound) => print($"CG {Shown<Sprite>(key, name)}{(fade ? " fade" : "")}{(sound != null ? " sound " + sound : "")}"),
            RemoveCGCallback = fade => print("CG none"),
            SetImageCallback = (key, name, done) => Fade("Image " + Shown<Sprite>(key, name), done),
            RemoveImageCallback = done => Fade("Image none", done),
            SetCharacterCallback = (slot, key, actKey, name, act, transition) => print($"Character {(RoomCommand.NovelCharacterCommand.Position)slot} {Shown<GameObject>(key, config.GetCharacterData(name).Model)} {act} {transition}".TrimEnd()),
            RemoveCharacterCallback = slot => print($"Character {(RoomCommand.NovelCharacterCommand.Position)slot} none"),
            ShowMessageCallback = (name, message, overrideName) =>
            {
                print(Said(name, message, overrideName));
                // While skipping, each message moves the player on at once, so reading runs on
                // until a choice, the end or a fade. The choice callback never calls Next.
                if (Time.timeScale > 1f)
                {
                    Player.Next();
                }
            },
            HideMessageCallback = () => print("Hide message"),
            ShowChoiceCallback = (name, choice) =>
            {
                choices = choice;
                // Choices are numbered from 1 for the choose command, so two choices A and B print
                // "Choice: 1) A 2) B".
                print("Choice: " + string.Join(" ", choice.Select((c, i) => $"{i + 1}) {c.Choice}")));
            },
            SetMusicCallback = (key, name) => print("Music " + Shown<AudioClip>(key, name)),
            RemoveMusicCallback = () => print("Music none"),
            PlaySoundFxCallback = (key, name) => print("Sound " + Shown<AudioClip>(key, name)),
            ShakeCallback = slot => print($"Shake {(RoomCommand.ShakeCommand.Position)slot}"),
            ShakeMeCallback = () => print("Shake me"),
            SetImageOnExit = (key, names) => print("Exit images " + string.Join(", ", names)),
            EndCallback = () => print("End"),
            ShowSaveCheckpoint = () => print("Save checkpoint?"),
        };
    }

    static string Said(string name, string message, string overrideName)
    {
        // overrideName wins over name, and when both are null only the message is printed. So
        // ("A", "hi", null) gives "A: hi", and (null, "hi", null) gives "hi".
        return (overrideName ?? name) == null ? message : $"{overrideName ?? name}: {message}";
    }

    /// <summary>
    /// The name, marked when the preloader doesn't hold its asset.
    /// </summary>
    string Shown<T>(string key, string name)
    {
        // A null from Preloader.Get means the asset was not preloaded; the name is still printed,
        // with a mark.
        return Preloader.Get<T>(key, name) != null ? name : name + " (not loaded)";
    }

    void Fade(string line, Action done)
    {
        print(line);
        // The line prints at once, but done runs only after the wait, which holds the player on
        // the image step for FadeSeconds.
        runner.StartCoroutine(Wait(FadeSeconds, done));
    }

    static IEnumerator Wait(float seconds, Action done)
    {
        yield return new WaitForSeconds(seconds);
        done();
    }

    /// <summary>
    /// Has no code of its own; it gives the mode a MonoBehaviour to run the player and the
    /// coroutines on.
    /// </summary>
    class StoryRunner : MonoBehaviour
    {
    }
}
