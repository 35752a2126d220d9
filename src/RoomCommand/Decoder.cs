/*
 * Decoding turns text into YAML and then into commands. Parse reads the first YAML document.
 * Decode walks that document's sequence and looks up each keyword in one of three keyword tables.
 * The matching maker builds the command from a Value wrapper over the keyword's node. The novel,
 * chat and light-novel tables each hold their own keywords plus the shared ones, merged in when
 * the class initializes. Each message text that is given goes through the caller's onMessage
 * before it is stored, and a missing text skips it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using YamlDotNet.RepresentationModel;

namespace RoomCommand
{
    /// <summary>
    /// Turns a story code into commands. A code is a YAML sequence of "- keyword: value" entries; the
    /// value is a scalar (the command's main argument) or a mapping of its arguments by name. Each
    /// decoder knows its own keywords plus the shared ones; an unknown keyword throws.
    /// </summary>
    public static class Decoder
    {
        /// <summary>
        /// Builds one command from a keyword's value; the second argument is the caller's text
        /// hook, which makers pass on through Message.
        /// </summary>
        delegate ICommand Maker(Value v, Func<string, string> onMessage);

        /// <summary>
        /// Declared before the tables that With builds, because static fields initialize in text
        /// order and With would otherwise read a null Shared.
        /// </summary>
        static readonly Dictionary<string, Maker> Shared = new Dictionary<string, Maker>
        {
            // An empty music value clears the music.
            ["music"] = (v, m) => v.Main("name") is string music ? new MusicCommand(music) : new MusicCommand(),
            ["sound"] = (v, m) => new SoundCommand(v.Main("name")),
            ["delay"] = (v, m) => new DelayCommand(v.Float("delay", true)),
            ["goto"] = (v, m) => new GotoCommand(v.Main("label")),
            ["goto_if"] = (v, m) => new GotoWithConditionCommand(v.List("conditions", true)?.ToList()),
            ["end"] = (v, m) => new EndRoomCommand(),
            ["checkpoint"] = (v, m) => new CheckpointCommand(),
        };

        /// <summary>
        /// For example "- bg: room" and "- bg: {name: room}" both give BGCommand("room"), since
        /// Main takes a plain scalar as the main argument.
        /// </summary>
        static readonly Dictionary<string, Maker> Novel = With(new Dictionary<string, Maker>
        {
            ["bg"] = (v, m) => new BGCommand(v.Main("name")),
            ["fg"] = (v, m) => new FGCommand(v.Main("name")),
            ["fgmini"] = (v, m) => new FGMiniCommand(v.Main("name")),
            ["image"] = (v, m) => new NovelImageCommand(v.Main("name")),
            ["cg"] = (v, m) => new CGCommand(v.Main("name"), v.Bool("fade"), v.Text("sound"), v.Text("music")),
            ["char"] = (v, m) => new NovelCharacterCommand(v.Main("name"), v.Enum<NovelCharacterCommand.Position>("position"), v.Text("act"), v.Text("transition")),
            ["msg"] = (v, m) => new NovelMessageCommand(Message(v.Main("text"), m), v.Text("name"), v.Text("override_name")),
            ["hide"] = (v, m) => new NovelHideMessageCommand(),
            ["ask"] = (v, m) => new NovelChoiceCommand(Choices(v, m), v.Text("name"), v.Text("state") ?? ""),
            ["shake"] = (v, m) => new ShakeCommand(v.Enum<ShakeCommand.Position>("position", true)),
            ["exit_image"] = (v, m) => new ImageOnExit(v.List("image", true)?.ToList()),
            ["effect"] = (v, m) => new EffectCommand(v.Pairs().Select(p => (p.Key, bool.Parse(p.Value))).ToList()),
        });

        static readonly Dictionary<string, Maker> Chat = With(new Dictionary<string, Maker>
        {
            ["chat"] = (v, m) => new ChatMessageCommand(Message(v.Main("text"), m), v.Text("avatar"), v.Text("frame") ?? "default", v.Float("delay"), v.Text("override_name"), v.List("style")),
            ["sticker"] = (v, m) => new ChatStickerCommand(v.Main("sticker"), v.Text("avatar"), v.Float("delay"), v.Text("override_name")),
            ["chat_image"] = (v, m) => new ChatImageCommand(v.Main("image"), v.Text("avatar"), v.Float("delay"), v.Text("override_name")),
            ["system"] = (v, m) => new ChatSystemMessageCommand(Message(v.Main("text"), m), v.Text("frame") ?? "default", v.Float("delay")),
            ["chat_ask"] = (v, m) => new ChatChoiceCommand(Choices(v, m), v.Text("avatar"), v.Float("delay"), v.Text("state") ?? ""),
            ["chat_bg"] = (v, m) => new ChatBG(v.Main("name")),
            ["chat_mode"] = (v, m) => new ChatModeCommand(v.Main("mode")),
            ["typing"] = (v, m) => new ChatTypingCommand(v.Main("avatar"), v.Text("override_name"), v.Float("delay"), v.Bool("stop")),
            ["override_avatar"] = (v, m) => new OverrideAvatarCommand(v.Main("override_avatar"), v.Text("image")),
        });

        static readonly Dictionary<string, Maker> LightNovel = With(new Dictionary<string, Maker>
        {
            ["text"] = (v, m) => new LightNovelMessageCommand(Message(v.Main("text"), m), v.Text("align")),
            ["img"] = (v, m) => Img(v),
            ["conclusion_image"] = (v, m) => new ConclusionImageCommand(v.Main("image"), v.Float("delay")),
            ["conclusion"] = (v, m) => new ConclusionMessageCommand(Message(v.Main("text"), m), v.Text("frame"), v.Float("delay")),
        });

        public static List<ICommand> NovelDecode(string data, Func<string, string> onMessage)
        {
            // Parse gives null for null or empty text, and Decode turns that into an empty list.
            return Decode(Parse(data), onMessage, Novel);
        }

        /// <summary>
        /// Decodes a code already read as YAML, such as one label of a story file.
        /// </summary>
        internal static List<ICommand> NovelDecode(YamlNode code, Func<string, string> onMessage)
        {
            return Decode(code, onMessage, Novel);
        }

        public static List<ICommand> ChatDecode(string data, Func<string, string> onMessage)
        {
            return Decode(Parse(data), onMessage, Chat);
        }

        public static List<ICommand> LightNovelDecode(string data, Func<string, string> onMessage)
        {
            return Decode(Parse(data), onMessage, LightNovel);
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present, so a table that reuses a shared keyword
        /// fails the type's initialization rather than overriding it.
        /// </summary>
        static Dictionary<string, Maker> With(Dictionary<string, Maker> own)
        {
            foreach (var shared in Shared)
            {
                own.Add(shared.Key, shared.Value);
            }

            return own;
        }

        /// <summary>
        /// The first document's root; null for a text with none.
        /// </summary>
        internal static YamlNode Parse(string data)
        {
            var yaml = new YamlStream();
            // Null data is read as empty text, which holds no documents.
            yaml.Load(new StringReader(data ?? ""));
            // Any documents after the first are ignored.
            return yaml.Documents.Count == 0 ? null : yaml.Documents[0].RootNode;
        }

        static List<ICommand> Decode(YamlNode code, Func<string, string> onMessage, Dictionary<string, Maker> keywords)
        {
            var commands = new List<ICommand>();
            // A missing or scalar root gives no commands; any other root that is not a sequence
            // fails the cast below.
            if (code == null || code is YamlScalarNode)
            {
                return commands;
            }

            foreach (var entry in (YamlSequenceNode)code)
            {
                // "- end" reads as the keyword with no value.
                var pairs = entry is YamlMappingNode map
                    ? map.Children.Select(c => (((YamlScalarNode)c.Key).Value, c.Value))
                    : new[] { (((YamlScalarNode)entry).Value, (YamlNode)null) };
                // One entry mapping can hold several keywords, and each becomes its own command in
                // the mapping's order, so argument names must nest under their keyword: a name
                // written beside it is read as an unknown keyword.
                foreach (var (keyword, value) in pairs)
                {
                    if (!keywords.TryGetValue(keyword, out var make))
                    {
                        // Throwing stops the whole decode, and the commands already built are lost
                        // with the list.
                        throw new FormatException($"Unknown story keyword: {keyword}");
                    }

                    // Worked example: "- msg: Hi" gives keyword msg and the scalar Hi;
                    // Main("text") returns Hi because a scalar answers for the main argument,
                    // onMessage maps it, and Text("name") is null.
                    commands.Add(make(new Value(value), onMessage));
                }
            }

            return commands;
        }

        static string Message(string text, Func<string, string> onMessage)
        {
            // A missing text stays null without calling onMessage.
            return text == null ? null : onMessage(text);
        }

        static ChoiceData[] Choices(Value v, Func<string, string> onMessage)
        {
            // Choices come only from a mapping's choices sequence; a cost such as 2.5 is cut to 2
            // by the int cast, and a missing cost is 0.
            return v.Items("choices").Select(c => new ChoiceData(c.Text("choice"), Message(c.Text("override_msg"), onMessage), (int)c.Float("cost"), c.List("goto"), c.List("update"))).ToArray();
        }

        static LightNovelImgCommand Img(Value v)
        {
            var img = new LightNovelImgCommand(v.Main("image"));
            // Width and height are set only when given, so an absent size is never passed on as 0.
            if (v.Text("width") != null)
            {
                img.SetWidth(v.Float("width"));
            }

            if (v.Text("height") != null)
            {
                img.SetHeight(v.Float("height"));
            }

            return img;
        }

        /// <summary>
        /// A keyword's value: a scalar answers only for the main argument, a mapping by name.
        /// </summary>
        readonly struct Value
        {
            readonly YamlNode node;

            public Value(YamlNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// A mapping is searched by key; any other node, a sequence included, stands for itself
            /// only when the main argument is asked for, and a keyword with no value gives null.
            /// </summary>
            YamlNode Get(string key, bool main)
            {
                if (node is YamlMappingNode map)
                {
                    return map.Children.TryGetValue(new YamlScalarNode(key), out var found) ? found : null;
                }

                return main ? node : null;
            }

            static string Scalar(YamlNode n)
            {
                // An empty scalar counts as not given, as does a sequence or mapping where a
                // scalar is expected.
                return n is YamlScalarNode s && !string.IsNullOrEmpty(s.Value) ? s.Value : null;
            }

            public string Main(string key) => Scalar(Get(key, true));

            public string Text(string key) => Scalar(Get(key, false));

            public float Float(string key, bool main = false)
            {
                var text = Scalar(Get(key, main));
                // A missing value gives 0; the text is parsed with the invariant culture, so 1.5
                // works and 1,5 throws.
                return text == null ? 0 : float.Parse(text, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// A missing value reads as false; any text other than true or false, in any case,
            /// throws.
            /// </summary>
            public bool Bool(string key) => Text(key) is string text && bool.Parse(text);

            public T Enum<T>(string key, bool main = false) where T : struct
            {
                // Names match without regard to case; a missing or unknown name throws, so "-
                // char: hero" without a position mapping fails.
                return System.Enum.Parse<T>(Scalar(Get(key, main)), true);
            }

            /// <summary>
            /// A sequence of scalars, or one scalar as a list of one; null when not given.
            /// </summary>
            public string[] List(string key, bool main = false)
            {
                var found = Get(key, main);
                if (found is YamlSequenceNode seq)
                {
                    // Items that are not non-empty scalars come out as null entries.
                    return seq.Select(Scalar).ToArray();
                }

                return Scalar(found) is string one ? new[] { one } : null;
            }

            public IEnumerable<Value> Items(string key)
            {
                // A scalar or missing value gives no items rather than null.
                return Get(key, false) is YamlSequenceNode seq ? seq.Select(n => new Value(n)) : Enumerable.Empty<Value>();
            }

            public IEnumerable<KeyValuePair<string, string>> Pairs()
            {
                // The effect keyword reads every key of its mapping this way, each value then
                // parsed by bool.Parse.
                return node is YamlMappingNode map
                    ? map.Children.Select(c => new KeyValuePair<string, string>(Scalar(c.Key), Scalar(c.Value)))
                    : Enumerable.Empty<KeyValuePair<string, string>>();
            }
        }
    }
}
