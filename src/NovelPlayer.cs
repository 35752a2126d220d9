/*
 * Plays a visual-novel scene by draining a queue of decoded room commands on a Unity coroutine and
 * handing each one to host-supplied callbacks. Script strings are decoded, passed to the host's
 * preload delegate, and appended to the queue only once that preload reports completion. History
 * added before Start holds the run back through the wait flag, and dialog whose preload finishes
 * meanwhile is chained behind it so history stays first. Run then takes at most one command per
 * frame. It pauses on messages until Next, on image fades until their completion action, and while
 * skipping during a character transition; end and checkpoint commands stop the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NovelPlayer
{
    /// <summary>
    /// Host delegates for decoding, preloading, logging and skip state; as a struct it is copied at
    /// construction, so later changes to the caller's instance don't reach the player.
    /// </summary>
    readonly Function function;

    /// <summary>
    /// Copied like function; a null member makes the matching command a no-op because every call
    /// here goes through ?.Invoke.
    /// </summary>
    readonly Callback callback;

    readonly GameState gameState;

    /// <summary>
    /// Set by EndRoomCommand and CheckpointCommand; once true, Run leaves its loop after the
    /// current frame, and nothing here resets it.
    /// </summary>
    public bool IsEnd { get; private set; }

    /// <summary>
    /// FIFO queue of ready commands: Run removes from index 0, adds append at the end, and Goto
    /// replaces the whole contents.
    /// </summary>
    readonly List<RoomCommand.ICommand> commandBuffer = new List<RoomCommand.ICommand>();
    /// <summary>
    /// Makes a second Start throw and makes AddHistoryCommand throw after Start.
    /// </summary>
    bool started;
    /// <summary>
    /// True from AddHistoryCommand until its preload completes; while set, WaitRun holds back Run
    /// and the AddDialogCommand overloads defer their appends.
    /// </summary>
    bool wait;
    /// <summary>
    /// Set when a message is shown and cleared by Next; while set, no command is dequeued.
    /// </summary>
    bool waitNext;
    /// <summary>
    /// Set while an image fade runs, unless skipping; cleared by the image callback's completion
    /// action.
    /// </summary>
    bool waitFade;

    /// <summary>
    /// Dialog appends whose preload finished while history was still loading; invoked once, right
    /// after the history commands are buffered, then cleared.
    /// </summary>
    Action waitHistoryAction;

    public NovelPlayer(Function func, Callback callback, GameState gameState)
    {
        function = func;
        this.callback = callback;
        this.gameState = gameState;
    }

    /// <summary>
    /// Disabling or destroying runner stops its coroutines and so stops playback.
    /// </summary>
    public void Start(MonoBehaviour runner)
    {
        if (started)
        {
            throw new Exception("Start alreay called");
        }
        started = true;
        // Run isn't started directly: WaitRun first waits for any history preload to finish.
        runner.StartCoroutine(WaitRun(runner));
    }

    /// <summary>
    /// Must run before Start. Each message is logged here, but for the one the rebuilt scene shows,
    /// which Run logs when it dequeues it.
    /// </summary>
    public void AddHistoryCommand(string data)
    {
        if (started)
        {
            throw new Exception("AddHistoryCommand can't call after start");
        }

        // NovelCommand receives every decoded command; the ones it returns after SetupCommand are
        // buffered for playback, and every other command is only logged.
        var novelCommand = new NovelCommand();
        // Each message text passes through ExcuteFunctionInMessageFunc while decoding; ToList
        // materialises the result because it is enumerated several times below.
        var commands = RoomCommand.Decoder.NovelDecode(data, message => function.ExcuteFunctionInMessageFunc(message)).ToList();
        foreach (var c in commands)
        {
            novelCommand.AssignCommand(c);
        }

        novelCommand.SetupCommand();
        // Except keeps the decode order, drops the commands SetupCommand returned, and yields each
        // distinct command once.
        commands.Except(novelCommand.GetCommand()).ToList().ForEach(AddLog);

        // Set before the preload call so it is already true if the completion runs later; a
        // synchronous completion clears it again at once.
        wait = true;
        function.PreloadResourceFunc?.Invoke(novelCommand.GetCommand(), () =>
        {
            // History goes in first, then the deferred dialog appends run in the order they were
            // chained.
            commandBuffer.AddRange(novelCommand.GetCommand());
            wait = false;
            if (waitHistoryAction != null)
            {
                waitHistoryAction?.Invoke();
                waitHistoryAction = null;
            }
        });
    }

    public void AddDialogCommand(string[] data)
    {
        // Every string is decoded in order into one list, so the whole batch is preloaded together
        // and appended as one block.
        var commands = new List<RoomCommand.ICommand>();
        foreach (var d in data)
        {
            commands.AddRange(RoomCommand.Decoder.NovelDecode(d, message => function.ExcuteFunctionInMessageFunc(message)));
        }

        function.PreloadResourceFunc?.Invoke(commands, () =>
            {
                if (wait)
                {
                    // While history is still preloading, the append is chained onto
                    // waitHistoryAction so these lines land after the history commands rather than
                    // ahead of them.
                    waitHistoryAction += () =>
                        {
                            commandBuffer.AddRange(commands);
                        };
                }
                else
                {
                    commandBuffer.AddRange(commands);
                }
            }
        );
    }

    public void AddDialogCommand(string data)
    {
        // Single-string form of the array overload, with the same preload and deferral.
        var command = RoomCommand.Decoder.NovelDecode(data, message => function.ExcuteFunctionInMessageFunc(message));
        var c = command.ToList();
        function.PreloadResourceFunc?.Invoke(c, () =>
            {
                if (wait)
                {
                    waitHistoryAction += () =>
                        {
                            commandBuffer.AddRange(c);
                        };
                }
                else
                {
                    commandBuffer.AddRange(c);
                }
            }
        );
    }

    /// <summary>
    /// Takes commands already decoded, so no message functions run; the list is copied into the
    /// buffer only after the preload completes, so changes to it before then change what is
    /// appended.
    /// </summary>
    public void AddDialogCommand(List<RoomCommand.ICommand> command)
    {
        function.PreloadResourceFunc?.Invoke(command, () =>
        {
            if (wait)
            {
                waitHistoryAction += () =>
                    {
                        commandBuffer.AddRange(command);
                    };
            }
            else
            {
                commandBuffer.AddRange(command);
            }
        });
    }

    public void Next()
    {
        // Releases the hold a message command sets; Run takes the next command on its next pass.
        waitNext = false;
    }

    void AddLog(RoomCommand.ICommand command)
    {
        // Only message commands reach the log; every other kind is ignored.
        if (command is RoomCommand.NovelMessageCommand message)
        {
            function.LogMessage?.Invoke(message.Character, message.Message, message.OverrideName);
        }
    }

    IEnumerator WaitRun(MonoBehaviour runner)
    {
        // Polls until the history preload clears wait; without a history call wait is false and
        // Run starts without waiting for a preload.
        yield return new WaitWhile(() => wait);
        runner.StartCoroutine(Run());
    }

    IEnumerator Run()
    {
        while (IsEnd == false)
        {
            // While skipping and a character transition is running, the pass takes no command and
            // the queue waits for the transition to end.
            var isSkipWhenTransitionSlot = (function.IsSkip?.Invoke() ?? false) && VNCharacterTransition.isTransitioning;
            // At most one command is taken per pass, and each pass ends with a frame wait, so even
            // a run of instant commands advances one per frame.
            if (commandBuffer.Count != 0 && waitNext == false && waitFade == false && isSkipWhenTransitionSlot == false)
            {
                var currentCommand = commandBuffer[0];
                commandBuffer.RemoveAt(0);
                // Logged on dequeue, so a message enters history only once it has been reached.
                AddLog(currentCommand);

                switch (currentCommand)
                {
                    case RoomCommand.DelayCommand cm:
                        // Under skip the delay becomes zero: a command with Delay 2 normally holds
                        // the queue 2 seconds but passes 0 while skipping.
                        var delayValue = function.IsSkip?.Invoke() ?? false ? 0 : cm.Delay;
                        yield return new WaitForSeconds(GetCalcuratedDelayTime(delayValue));
                        break;
                    // Each when-guarded case must stay above the unguarded case for the same type,
                    // since the switch takes the first case that matches.
                    case RoomCommand.BGCommand cm when cm.IsEmpty:
                        callback.RemoveBGCallback?.Invoke();
                        break;
                    case RoomCommand.BGCommand cm:
                        callback.SetBGCallback?.Invoke("BG", cm.BG);
                        break;
                    case RoomCommand.FGCommand cm when cm.IsEmpty:
                        callback.RemoveFGCallback?.Invoke();
                        break;
                    case RoomCommand.FGCommand cm:
                        callback.SetFGCallback?.Invoke("FG", cm.FG);
                        break;
                    case RoomCommand.FGMiniCommand cm when cm.IsEmpty:
                        callback.RemoveFGMiniCallback?.Invoke();
                        break;
                    case RoomCommand.FGMiniCommand cm:
                        callback.SetFGMiniCallback?.Invoke("FGMini", cm.FGMini);
                        break;
                    case RoomCommand.CGCommand cm when cm.IsEmpty:
                        callback.RemoveCGCallback?.Invoke(cm.Fade);
                        break;
                    case RoomCommand.CGCommand cm:
                        callback.SetCGCallback?.Invoke("CG", cm.CG, cm.Fade, cm.Sound);
                        break;
                    case RoomCommand.NovelImageCommand cm:
                        {
                            // While skipping, the fade is not waited for; otherwise the queue
                            // stays held until the callback invokes its completion action.
                            waitFade = function.IsSkip?.Invoke() ?? false ? false : true;
                            if (cm.IsEmpty)
                            {
                                callback.RemoveImageCallback?.Invoke(() =>
                                {
                                    waitFade = false;
                                });
                            }
                            else
                            {
                                callback.SetImageCallback?.Invoke("Image", cm.Image, () =>
                                {
                                    waitFade = false;
                                });
                            }
                            break;
                        }
                    case RoomCommand.NovelCharacterCommand cm:
                        if (cm.IsEmpty)
                        {
                            // PositionSlot is cast to int for the host's slot index.
                            callback.RemoveCharacterCallback?.Invoke((int)cm.PositionSlot);
                        }
                        else
                        {
                            // The literals "Character" and "Act" are passed as key and action key,
                            // just as the other kinds pass their own fixed key.
                            callback.SetCharacterCallback?.Invoke((int)cm.PositionSlot, "Character", "Act", cm.Character, cm.Act, cm.Transition);
                        }

                        break;
                    case RoomCommand.NovelMessageCommand cm:
                        // Set before the callback, so a synchronous Next from inside the callback
                        // clears it and play continues at once.
                        waitNext = true;
                        callback.ShowMessageCallback?.Invoke(cm.Character, cm.Message, cm.OverrideName);
                        break;
                    case RoomCommand.NovelHideMessageCommand _:
                        callback.HideMessageCallback?.Invoke();
                        break;
                    // Showing a choice doesn't hold the queue; commands after it keep running
                    // until one stops the run.
                    case RoomCommand.NovelChoiceCommand cm:
                        callback.ShowChoiceCallback?.Invoke(cm.Character, cm.Choice);
                        // While skipping, Utility.SetGameSpeed(1) is called when a choice comes
                        // up; the end and checkpoint cases call it too.
                        if (function.IsSkip?.Invoke() ?? false)
                        {
                            Utility.SetGameSpeed(1);
                        }

                        break;
                    case RoomCommand.MusicCommand cm when cm.IsEmpty:
                        callback.RemoveMusicCallback?.Invoke();
                        break;
                    case RoomCommand.MusicCommand cm:
                        callback.SetMusicCallback?.Invoke("Music", cm.Music);
                        break;
                    // Sound effects are dropped while skipping, but music commands still go
                    // through.
                    case RoomCommand.SoundCommand cm when function.IsSkip?.Invoke() ?? false:
                        break;
                    case RoomCommand.SoundCommand cm:
                        callback.PlaySoundFxCallback?.Invoke("Sound", cm.Sound);
                        break;
                    // The Me position gets its own callback; any other value is passed on as its
                    // int value.
                    case RoomCommand.ShakeCommand cm when cm.Shake == RoomCommand.ShakeCommand.Position.Me:
                        callback.ShakeMeCallback?.Invoke();
                        break;
                    case RoomCommand.ShakeCommand cm:
                        callback.ShakeCallback?.Invoke((int)cm.Shake);
                        break;
                    case RoomCommand.EndRoomCommand cm:
                        if (function.IsSkip?.Invoke() ?? false)
                        {
                            Utility.SetGameSpeed(1);
                        }

                        // Ends the loop after this pass; commands still in the buffer are not
                        // played.
                        IsEnd = true;
                        function.StopAuto?.Invoke();
                        callback.EndCallback?.Invoke();
                        break;
                    case RoomCommand.ImageOnExit cm:
                        callback.SetImageOnExit?.Invoke("Image", cm.Image);
                        break;
                    case RoomCommand.CheckpointCommand cm:
                        // Stops like EndRoomCommand, then asks the host to show the save
                        // checkpoint.
                        IsEnd = true;
                        function.StopAuto?.Invoke();
                        callback.EndCallback?.Invoke();
                        callback.ShowSaveCheckpoint?.Invoke();
                        if (function.IsSkip?.Invoke() ?? false)
                        {
                            Utility.SetGameSpeed(1);
                        }

                        break;
                    case RoomCommand.GotoCommand cm:
                        // The jump is requested in this pass, but the buffer is only replaced once
                        // the target commands finish preloading.
                        ExecuteGotoCommand(cm);
                        break;
                    case RoomCommand.GotoWithConditionCommand cm:
                        ExecuteGotoWithConditionCommand(cm);
                        break;
                }
            }
            else if (commandBuffer.Count == 0)
            {
                callback.BufferEmpty?.Invoke();
            }

            yield return new WaitForEndOfFrame();
        }
    }

    void ExecuteGotoCommand(RoomCommand.GotoCommand go)
    {
        Goto(go.label);
    }

    void ExecuteGotoWithConditionCommand(RoomCommand.GotoWithConditionCommand go)
    {
        Goto(go.GetLabel());
    }

    void Goto(string label)
    {
        // Fetches the commands from label up to the next ask; an empty result leaves the buffer
        // and play as they are.
        var newCommands = LocalStoryHelper.GetCommandUntilAskFromLabel(label);

        if (newCommands.Length == 0)
        {
            return;
        }

        // Until this preload completes, Run keeps taking the old queued commands; on completion
        // they are all discarded in favour of the new ones.
        function.PreloadResourceFunc(newCommands.ToList(), () =>
        {
            commandBuffer.Clear();
            commandBuffer.AddRange(newCommands);
        });
    }

    float GetCalcuratedDelayTime(float originDelayTime)
    {
        // Returns its input unchanged, e.g. 1.5 gives 1.5.
        return originDelayTime;
    }

    public struct Function
    {
        public delegate string ExcuteFunctionInMessageDelegate(string message);
        /// <summary>
        /// Called afresh at each use, so skip can be switched on or off between commands.
        /// </summary>
        public delegate bool IsSkipDelegate();

        /// <summary>
        /// The completion action must be invoked for the commands to enter the buffer; for history,
        /// Run doesn't start until it is.
        /// </summary>
        public delegate void PreloadResourceDelegate(List<RoomCommand.ICommand> command, Action onComplete);

        public PreloadResourceDelegate PreloadResourceFunc { get; set; }

        public LogMessageDelegate LogMessage { get; set; }

        public ExcuteFunctionInMessageDelegate ExcuteFunctionInMessageFunc { get; set; }

        public Action StopAuto { get; set; }

        public IsSkipDelegate IsSkip { get; set; }

        public delegate void LogMessageDelegate(string name, string message, string overrideName);
    }

    /// <summary>
    /// Receives each command's effect; the key strings such as "BG" or "Music" are fixed per
    /// command kind.
    /// </summary>
    public struct Callback
    {
        public Action BufferEmpty { get; set; }

        public SetCallbackDelegate SetBGCallback { get; set; }

        public SetCGDelegate SetCGCallback { get; set; }

        public Action RemoveBGCallback { get; set; }
        /// <summary>
        /// Receives the command's Fade flag when a CG is removed.
        /// </summary>
        public Action<bool> RemoveCGCallback { get; set; }

        public SetCallbackDelegate SetFGCallback { get; set; }

        public SetCallbackDelegate SetFGMiniCallback { get; set; }

        public Action RemoveFGCallback { get; set; }
        public Action RemoveFGMiniCallback { get; set; }

        /// <summary>
        /// Must invoke its completion action, or the image command's fade hold never ends; the same
        /// holds for RemoveImageCallback.
        /// </summary>
        public SetWithCompleteCallbackDelegate SetImageCallback { get; set; }

        public OnCompleteCallbackDelegate RemoveImageCallback { get; set; }

        public SetCharacterCallbackDelegate SetCharacterCallback { get; set; }

        public SlotCallbackDelegate RemoveCharacterCallback { get; set; }

        public ShowMessageCallbackDelegate ShowMessageCallback { get; set; }

        public Action HideMessageCallback { get; set; }

        public ShowChoiceCallbackDelegate ShowChoiceCallback { get; set; }

        public SetCallbackDelegate SetMusicCallback { get; set; }

        public Action RemoveMusicCallback { get; set; }

        public SetCallbackDelegate PlaySoundFxCallback { get; set; }

        public SlotCallbackDelegate ShakeCallback { get; set; }

        public Action ShakeMeCallback { get; set; }

        public Action EndCallback { get; set; }

        public SetMultipleCallbackDelegate SetImageOnExit { get; set; }

        public Action ShowSaveCheckpoint { get; set; }

        public delegate void SetCGDelegate(string key, string name, bool fade, string sound);

        public delegate void OnCompleteCallbackDelegate(Action onComplete);

        public delegate void SetMultipleCallbackDelegate(string key, IReadOnlyList<string> name);

        public delegate void PlayEffectCallbackDelegate(string key, IReadOnlyList<(string name, bool loop)> effect);

        public delegate void SetCallbackDelegate(string key, string name);

        public delegate void SetCharacterCallbackDelegate(int slot, string key, string actionKey, string name, string act, string transition);

        public delegate void SetIsSkipDelegate(bool isSkip);

        public delegate void SetWithCompleteCallbackDelegate(string key, string name, Action onComplete);

        public delegate void ShowChoiceCallbackDelegate(string name, RoomCommand.ChoiceData[] choice);

        public delegate void ShowMessageCallbackDelegate(string name, string message, string overrideName);

        public delegate void SlotCallbackDelegate(int slot);
    }
}
