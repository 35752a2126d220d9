using System.Collections.Generic;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

/// <summary>
/// What the story assets are, read from the config text the assets server holds (YAML, keys as
/// below in snake case): characters (model, animated or not, the acts that have sprites), avatars
/// (sprite), each avatar's animated stickers, the chat frames that are objects and the chat theme's
/// bubble decorations. A character or avatar the config doesn't list uses its own name.
/// </summary>
public class AssetsConfig
{
    public Dictionary<string, CharacterData> Characters { get; set; } = new Dictionary<string, CharacterData>();

    public Dictionary<string, AvatarData> Avatars { get; set; } = new Dictionary<string, AvatarData>();

    public Dictionary<string, List<string>> AnimateStickers { get; set; } = new Dictionary<string, List<string>>();

    public List<string> ChatFrameObjects { get; set; } = new List<string>();

    public ChatThemeData ChatTheme { get; set; } = new ChatThemeData();

    /// <summary>
    /// An empty or missing text gives a config that lists nothing.
    /// </summary>
    public static AssetsConfig Parse(string text)
    {
        var deserializer = new DeserializerBuilder().WithNamingConvention(UnderscoredNamingConvention.Instance).Build();
        return deserializer.Deserialize<AssetsConfig>(text ?? "") ?? new AssetsConfig();
    }

    public CharacterData GetCharacterData(string name)
    {
        var data = Characters.TryGetValue(name, out var found) ? found : new CharacterData();
        data.Model ??= name;
        return data;
    }

    public AvatarData GetAvatarData(string name)
    {
        var data = Avatars.TryGetValue(name, out var found) ? found : new AvatarData();
        data.Sprite ??= name;
        return data;
    }

    /// <summary>
    /// "me" stands for the player's avatar id when one is given.
    /// </summary>
    public AnimateSticker GetAnimateSticker(string avatar, string avatarId)
    {
        string name = avatar == "me" && !string.IsNullOrEmpty(avatarId) ? avatarId : avatar;
        return new AnimateSticker(AnimateStickers.TryGetValue(name ?? "", out var stickers) ? stickers : new List<string>());
    }

    public bool IsAnimateSticker(AnimateSticker animateSticker, string sticker)
    {
        return animateSticker.Stickers.Contains(sticker);
    }

    public bool IsChatFrameObject(string frame)
    {
        return ChatFrameObjects.Contains(frame);
    }

    public ChatThemeData GetChatThemeData()
    {
        return ChatTheme;
    }

    public class CharacterData
    {
        public string Model { get; set; }

        /// <summary>
        /// An animated character has its own prefab; one without uses the shared template and a
        /// sprite per act.
        /// </summary>
        public bool HaveAnimation { get; set; } = true;

        public List<string> Action { get; set; } = new List<string>();
    }

    public class AvatarData
    {
        public string Sprite { get; set; }
    }

    public class AnimateSticker
    {
        public List<string> Stickers { get; }

        public AnimateSticker(List<string> stickers)
        {
            Stickers = stickers;
        }
    }

    public class ChatThemeData
    {
        public BubbleDatas Bubbles { get; set; } = new BubbleDatas();

        public class BubbleDatas
        {
            public BubbleData MeBubble { get; set; } = new BubbleData();

            public BubbleData OtherBubble { get; set; } = new BubbleData();
        }

        public class BubbleData
        {
            public DecorationData Decoration { get; set; } = new DecorationData();
        }

        public class DecorationData
        {
            public string TopLeft { get; set; }

            public string TopRight { get; set; }

            public string BottomLeft { get; set; }

            public string BottomRight { get; set; }
        }
    }
}
