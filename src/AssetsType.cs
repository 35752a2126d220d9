/// <summary>
/// The kinds of story assets. The order is the index into RemoteAssetsLoader's prefix and default tables.
/// </summary>
public enum AssetsType
{
    Avatar,
    BG,
    BGM,
    CG,
    MiniCG,
    Character,
    CharacterSprite,
    Sound,
    Sticker,
    StickerSprite,
    Gallery,
    Cover,
    Chat,
    ChatBackground,
    ChatHeader,
    ChatBubbleDecoration,
    ChatScreen,
    Configs,
    RelationIcon,
    ChatFrame,
    ChatFrameSprite
}
