/*
 * Defines immutable data objects for the commands a room script can issue: background and
 * foreground layers, music, sound, CG, novel and chat messages, choices, characters, shakes,
 * delays, jumps, and light-novel text and images. Each one implements ICommand. Most types only
 * copy their constructor arguments into read-only properties for whatever plays the room to act
 * on. Several expose IsEmpty, which treats null and the literal "empty" alike. ChatModeCommand
 * parses its mode with a fallback. GotoWithConditionCommand picks a jump label by testing
 * conditions in order. LightNovelImgCommand lets its width and height be set after construction.
 */
using System.Collections.Generic;

namespace RoomCommand
{
    /// <summary>
    /// Holds the shared sentinel for "nothing here". The protected constructor keeps it from being
    /// instantiated except by a subclass.
    /// </summary>
    class Const
    {
        /// <summary>
        /// Compared with string.Equals, so the match is exact and case-sensitive: "Empty" or "
        /// empty" counts as a real name.
        /// </summary>
        public const string Empty = "empty";

        protected Const()
        {
        }
    }
    /// <summary>
    /// A marker command with no data; its type alone carries the meaning. The same holds for
    /// CheckpointCommand and NovelHideMessageCommand.
    /// </summary>
    public class EndRoomCommand : ICommand
    {
    }

    public class CheckpointCommand : ICommand
    {
    }

    public class ImageOnExit : ICommand
    {
        /// <summary>
        /// Exposes the caller's list itself as read-only. The list is not copied, so later changes
        /// the caller makes to it show through here.
        /// </summary>
        public IReadOnlyList<string> Image { get; }
        public ImageOnExit(List<string> image)
        {
            Image = image;
        }
    }

    public class EffectCommand : ICommand
    {
        /// <summary>
        /// Each entry pairs an effect name with the on/off value given for it.
        /// </summary>
        public IReadOnlyList<(string name, bool value)> Effect { get; }
        public EffectCommand(List<(string name, bool value)> effect)
        {
            Effect = effect;
        }
    }

    public class BGCommand : ICommand
    {
        /// <summary>
        /// The ?? fallback makes a null BG count as empty too, so null and "empty" are treated
        /// alike.
        /// </summary>
        public bool IsEmpty => BG?.Equals(Const.Empty) ?? true;

        public string BG { get; }


        public BGCommand(string bg)
        {
            BG = bg;
        }
    }

    public class FGCommand : ICommand
    {
        public bool IsEmpty => FG?.Equals(Const.Empty) ?? true;

        public string FG { get; }


        public FGCommand(string fg)
        {
            FG = fg;
        }
    }

    public class FGMiniCommand : ICommand
    {
        public bool IsEmpty => FGMini?.Equals(Const.Empty) ?? true;

        public string FGMini { get; }
        
        public FGMiniCommand(string fg)
        {
            FGMini = fg;
        }
    }

    public class MusicCommand : ICommand
    {
        /// <summary>
        /// Same test as the other IsEmpty checks, but it compares with the literal instead of
        /// Const.Empty.
        /// </summary>
        public bool IsEmpty => Music?.Equals("empty") ?? true;

        public string Music { get; }

        /// <summary>
        /// With no argument, Music is "empty", so IsEmpty is true.
        /// </summary>
        public MusicCommand(string music = Const.Empty)
        {
            Music = music;
        }
    }

    public class SoundCommand : ICommand
    {
        public string Sound { get; }

        public SoundCommand(string sound)
        {
            Sound = sound;
        }
    }

    public class CGCommand : ICommand
    {
        /// <summary>
        /// Only CG is checked. Sound and Music are carried alongside and do not affect IsEmpty.
        /// </summary>
        public bool IsEmpty => CG?.Equals(Const.Empty) ?? true;

        public string CG { get; }

        public bool Fade { get; }
        
        public string Sound { get; }
        
        public string Music { get; }

        public CGCommand(string cg, bool fade, string sound, string music)
        {
            CG = cg;
            Fade = fade;
            Sound = sound;
            Music = music;
        }
    }

    public class NovelImageCommand : ICommand
    {
        public bool IsEmpty => Image?.Equals("empty") ?? true;
        public string Image { get; }
        public NovelImageCommand(string image)
        {
            Image = image;
        }
    }

    public class NovelMessageCommand : ICommand
    {
        public string Message { get; }

        public string Character { get; }

        public string OverrideName { get; }

        public NovelMessageCommand(string message, string character, string overrideName)
        {
            Message = message;
            Character = character;
            OverrideName = overrideName;
        }
    }

    public class NovelHideMessageCommand : ICommand
    {
    }

    public class ShakeCommand : ICommand
    {
        /// <summary>
        /// A separate enum from NovelCharacterCommand.Position. This one adds Me alongside the
        /// three screen slots.
        /// </summary>
        public enum Position { Left, Center, Right, Me }

        public Position Shake { get; }
        public ShakeCommand(Position shake)
        {
            Shake = shake;
        }
    }

    public class DelayCommand : ICommand
    {
        public float Delay { get; }

        public DelayCommand(float delay)
        {
            Delay = delay;
        }
    }

    public class NovelChoiceCommand : ICommand
    {
        public ChoiceData[] Choice { get; }
        public string Character { get; }
        public string State { get; }

        /// <summary>
        /// State defaults to an empty string rather than null when omitted. ChatChoiceCommand does
        /// the same.
        /// </summary>
        public NovelChoiceCommand(ChoiceData[] choice, string character, string state = "")
        {
            Choice = choice;
            Character = character;
            State = state;
        }
    }

    public class NovelCharacterCommand : ICommand
    {
        public bool IsEmpty => Character?.Equals("empty") ?? true;

        public string Character { get; }

        public Position PositionSlot { get; }
        public enum Position { Left, Center, Right }

        public string Act { get; }
        public string Transition { get; }

        public NovelCharacterCommand(string character, Position position, string act, string transition)
        {
            Character = character;
            PositionSlot = position;
            Act = act;
            Transition = transition;
        }
    }

    public class ChatStickerCommand : ICommand
    {
        public string Avatar { get; }
        public string Sticker { get; }
        public float Delay { get; }
        public string OverrideName { get; }

        /// <summary>
        /// The argument order is sticker before avatar, the reverse of the property order.
        /// ChatImageCommand and ChatMessageCommand likewise take the content before the avatar.
        /// </summary>
        public ChatStickerCommand(string sticker, string avatar, float delay, string overrideName)
        {
            Avatar = avatar;
            Sticker = sticker;
            Delay = delay;
            OverrideName = overrideName;
        }
    }

    public class ChatImageCommand : ICommand
    {
        public string Avatar { get; }
        public string Image { get; }
        public float Delay { get; }
        public string OverrideName { get; }

        public ChatImageCommand(string image, string avatar, float delay, string overrideName)
        {
            Avatar = avatar;
            Image = image;
            Delay = delay;
            OverrideName = overrideName;
        }
    }

    public class ChatSystemMessageCommand : ICommand
    {
        public string Message { get; }

        public string Frame { get; }

        public float Delay { get; }
        public ChatSystemMessageCommand(string message, string frame, float delay)
        {
            Message = message;
            Frame = frame;
            Delay = delay;
        }
    }

    public class ChatMessageCommand : ICommand
    {
        public string Avatar { get; }

        public string Message { get; }

        public string Frame { get; }

        public float Delay { get; }

        public string OverrideName { get; }

        public string[] Style { get; }

        public ChatMessageCommand(string message, string avatar, string frame, float delay, string overrideName, string[] style)
        {
            Avatar = avatar;
            Message = message;
            Frame = frame;
            Delay = delay;
            OverrideName = overrideName;
            Style = style;
        }
    }

    public class ChatChoiceCommand : ICommand
    {
        public ChoiceData[] Choice { get; }

        public string Avatar { get; }

        public float Delay { get; }
        public string State { get; }

        public ChatChoiceCommand(ChoiceData[] choice, string avatar, float delay, string state = "")
        {
            Choice = choice;
            Avatar = avatar;
            Delay = delay;
            State = state;
        }
    }

    public class ChatBG : ICommand
    {
        public bool IsEmpty => BG?.Equals(Const.Empty) ?? true;

        public string BG { get; }


        public ChatBG(string bg)
        {
            BG = bg;
        }
    }

    public class ChatModeCommand : ICommand
    {
        public ChatMode chatMode { get; }

        public ChatModeCommand(string mode)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings, so "1" parses
            // to the value 1 even if no member has it. Anything else, including null, falls back
            // to ChatMode.regular.
            if (System.Enum.TryParse<ChatMode>(mode, out var result))
            {
                chatMode = result;
            }
            else
            {
                chatMode = ChatMode.regular;
            }
        }
    }

    public class ChatTypingCommand : ICommand
    {
        public string Avatar { get; }
        public string OverrideName { get; }
        public float Delay { get; }
        public bool Stop { get; }

        public ChatTypingCommand(string avatar, string overrideName, float delay, bool stop)
        {
            Avatar = avatar;
            OverrideName = overrideName;
            Delay = delay;
            Stop = stop;
        }
    }

    public class OverrideAvatarCommand : ICommand
    {
        public string OverrideAvatar { get; }

        public string Avatar { get; }

        /// <summary>
        /// The image argument is what becomes Avatar.
        /// </summary>
        public OverrideAvatarCommand(string override_avatar, string image)
        {
            OverrideAvatar = override_avatar;
            Avatar = image;
        }
    }

    public class GotoCommand : ICommand
    {
        public string label { get; }

        public GotoCommand(string label)
        {
            this.label = label;
        }
    }

    public class GotoWithConditionCommand : ICommand
    {
        /// <summary>
        /// The constructor replaces this initializer, so the property holds the caller's list, not
        /// a fresh one.
        /// </summary>
        public List<string> conditions { get; } = new List<string>();

        public GotoWithConditionCommand(List<string> conditions)
        {
            this.conditions = conditions;
        }

        /// <summary>
        /// Walks the entries in order, each of the form "label if condition". For ["A if hp&gt;1",
        /// "B if key", "C if x"], it returns A if hp&gt;1 holds, otherwise B if key holds,
        /// otherwise C without testing x, because the last entry is the fallback. An entry with no
        /// " if " returns its label at once and ends the search.
        /// </summary>
        public string GetLabel()
        {
            // Splitting on the spaced word leaves "if" inside other words intact. Only parts[1] is
            // tested, so any text after a second " if " is ignored.
            string[] spliter = { " if " };
            for (int i = 0; i < conditions.Count; i++)
            {
                string[] parts = conditions[i].Split(spliter, System.StringSplitOptions.None);
                string label = parts[0];
                if (parts.Length == 1 || i == conditions.Count - 1)
                {
                    // 无 if 条件或为最后一项时, 回传该 label.
                    return label;
                }

                if (StoryConditionHelper.CheckCondition(parts[1].Trim()))
                {
                    return label;
                }
            }

            // Reached only when the list is empty, because the last entry always returns.
            return "";
        }
    }

    public class ConclusionImageCommand : ICommand
    {
        public string Image { get; }

        public float Delay { get; }

        public ConclusionImageCommand(string image, float delay)
        {
            Image = image;
            Delay = delay;
        }
    }

    public class ConclusionMessageCommand : ICommand
    {
        public string Message { get; }

        public string Frame { get; }

        public float Delay { get; }
        public ConclusionMessageCommand(string message, string frame, float delay, params object[] args)
        {
            Message = message;
            Frame = frame;
            Delay = delay;
        }
    }

    public class LightNovelMessageCommand : ICommand
    {
        public string Message { get; }
        public string Align { get; }

        public LightNovelMessageCommand(string message, string align)
        {
            Message = message;
            Align = align;
        }
    }

    public class LightNovelImgCommand : ICommand
    {
        public string Image { get; }
        /// <summary>
        /// Width and Height read 0 until set. The IsDefault flags tell an explicit size apart from
        /// no size given.
        /// </summary>
        public float Width { get; private set; }
        public float Height { get; private set; }
        public bool IsDefaultWidth { get; private set; } = true;
        public bool IsDefaultHeight { get; private set; } = true;

        public LightNovelImgCommand(string image)
        {
            Image = image;
        }

        /// <summary>
        /// Setting a size also clears its default flag, and nothing sets the flag back.
        /// </summary>
        public void SetWidth(float value)
        {
            Width = value;
            IsDefaultWidth = false;
        }

        public void SetHeight(float value)
        {
            Height = value;
            IsDefaultHeight = false;
        }
    }

    public class ChoiceData
    {
        public string Choice { get; }
        public int Cost { get; }
        public string OverrideMessage { get; }
        public string[] Goto { get; }
        public string[] Update { get; }

        /// <summary>
        /// The parameter order (choice, override_msg, cost, go, update) differs from the property
        /// order. go becomes Goto and update becomes Update.
        /// </summary>
        public ChoiceData(string choice, string override_msg, int cost, string[] go, string[] update)
        {
            Choice = choice;
            OverrideMessage = override_msg;
            Cost = cost;
            Goto = go;
            Update = update;
        }
    }
}
