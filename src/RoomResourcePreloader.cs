/*
 * Loads the assets that room commands refer to and caches them for lookup by a parameter name and
 * an asset name. Preload turns each command into Load calls, and each Load asks AssetsLoader for
 * an asset through a callback proxy from a shared ParallelLoader; results go into the data
 * dictionary. When the loader's Wait completes, OnLoaded fires and then the caller's callback. Get
 * reads the cache afterwards and Clear empties it. LoadChatBubbleDecors fills the cache outside
 * the ParallelLoader, so nothing signals when those decorations arrive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoomResourcePreloader
{
    public event Action OnLoading;
    public event Action OnLoaded;

    /// <summary>
    /// Cache keyed by MakeKey, e.g. param "Music" and name "theme" give "Music-theme". Values are
    /// the Sprite, AudioClip or GameObject the loader returned, and the first value stored under a
    /// key is kept.
    /// </summary>
    private readonly Dictionary<string, object> data = new Dictionary<string, object>();
    private readonly AssetsLoader assetsLoader;
    private readonly AssetsConfig assetsConfig;
    /// <summary>
    /// Replaces the name "me" for characters and avatars when set; the two-argument constructor
    /// leaves it null, so "me" is then looked up as is.
    /// </summary>
    private readonly string avatarId;

    public RoomResourcePreloader(AssetsLoader assetsLoader, AssetsConfig assetsConfig)
    {
        this.assetsLoader = assetsLoader;
        this.assetsConfig = assetsConfig;
    }
    
    public RoomResourcePreloader(AssetsLoader assetsLoader, AssetsConfig assetsConfig, string avatarId)
    {
        this.assetsLoader = assetsLoader;
        this.assetsConfig = assetsConfig;
        this.avatarId = avatarId;
    }

    public void Preload(List<RoomCommand.ICommand> commands, Action preloadedCallback)
    {
        // OnLoading fires before any load is queued; OnLoaded fires only from the Wait callback
        // below.
        OnLoading?.Invoke();
        
        ParallelLoader parallelLoader = new ParallelLoader();
        
        // Type tests run in order and the first match wins, so moving a branch changes which loads
        // run for a command that matches more than one of these types.
        foreach (RoomCommand.ICommand command in commands)
        {
            if (command is RoomCommand.ImageOnExit imageOnExit)
            {
                foreach (string image in imageOnExit.Image)
                {
                    // Each image is loaded as a CG under the "Image" param, which the novel image,
                    // chat image, conclusion image and light novel image branches also use. A name
                    // cached by one of them is therefore skipped by the others, even when the
                    // asset type differs.
                    Load(AssetsType.CG, "Image", image, parallelLoader);
                }
            }
            else if (command is RoomCommand.MusicCommand musicCommand)
            {
                // Commands flagged empty load nothing.
                if (musicCommand.IsEmpty) continue;
                Load(AssetsType.BGM, "Music", musicCommand.Music, parallelLoader);
            }
            else if (command is RoomCommand.SoundCommand soundCommand)
            {
                // Sound commands are loaded without an empty check.
                Load(AssetsType.Sound, "Sound", soundCommand.Sound, parallelLoader);
            }
            else if (command is RoomCommand.BGCommand bgCommand)
            {
                if (bgCommand.IsEmpty) continue;
                Load(AssetsType.BG, "BG", bgCommand.BG, parallelLoader);
            }
            else if (command is RoomCommand.FGCommand fgCommand)
            {
                if (fgCommand.IsEmpty) continue;
                // Foregrounds go through the BG loader but are cached under "FG", apart from
                // backgrounds of the same name.
                Load(AssetsType.BG, "FG", fgCommand.FG, parallelLoader);
            }
            else if (command is RoomCommand.FGMiniCommand fgMiniCommand)
            {
                if (fgMiniCommand.IsEmpty) continue;
                Load(AssetsType.CG, "FGMini", fgMiniCommand.FGMini, parallelLoader);
            }
            else if (command is RoomCommand.NovelImageCommand novelImageCommand)
            {
                if (novelImageCommand.IsEmpty) continue;
                Load(AssetsType.MiniCG, "Image", novelImageCommand.Image, parallelLoader);
            }
            else if (command is RoomCommand.CGCommand cgCommand)
            {
                if (!cgCommand.IsEmpty)
                    Load(AssetsType.CG, "CG", cgCommand.CG, parallelLoader);
                // A CG command's sound and music load independently of its image. Each is skipped
                // when null, empty or "empty" in any letter case, e.g. "Empty".
                if (!string.IsNullOrEmpty(cgCommand.Sound) && !cgCommand.Sound.ToLower().Equals("empty"))
                    Load(AssetsType.Sound, "Sound", cgCommand.Sound, parallelLoader);
                if (!string.IsNullOrEmpty(cgCommand.Music) && !cgCommand.Music.ToLower().Equals("empty"))
                    Load(AssetsType.BGM, "Music", cgCommand.Music, parallelLoader);
            }
            else if (command is RoomCommand.NovelCharacterCommand novelCharacterCommand)
            {
                if (novelCharacterCommand.IsEmpty) continue;
                string charKey = novelCharacterCommand.Character;
                // The character "me" becomes avatarId, when one is set, before the config lookup.
                if (charKey.Equals("me"))
                {
                    charKey = string.IsNullOrEmpty(avatarId) ? charKey : avatarId;
                }
                AssetsConfig.CharacterData data = assetsConfig.GetCharacterData(charKey);
                // An animated character is loaded by its model name. Otherwise the "template"
                // asset is loaded but cached under the model name, and the act sprite loads only
                // for an act the config lists, e.g. model "a" with act "smile" loads "a-smile"
                // under "Act".
                if (data.HaveAnimation)
                {
                    Load(AssetsType.Character, "Character", data.Model, parallelLoader);
                }
                else
                {
                    Load(AssetsType.Character, "Character", data.Model, parallelLoader, "template");
                    if (data.Action.Contains(novelCharacterCommand.Act))
                    {
                        string actName = $"{data.Model}-{novelCharacterCommand.Act}";
                        Load(AssetsType.CharacterSprite, "Act", actName, parallelLoader);
                    }
                }
            }
            else if (command is RoomCommand.ChatStickerCommand chatStickerCommand)
            {

                Load(AssetsType.Avatar, "Avatar", chatStickerCommand.Avatar, parallelLoader);
                // Whether the sticker is animated depends on the avatar and on avatarId. A
                // non-animated sticker caches the "template" object under its own name and loads
                // its sprite under the "Avatar" param, in the same key space as avatar sprites.
                AssetsConfig.AnimateSticker sticker = assetsConfig.GetAnimateSticker(chatStickerCommand.Avatar, avatarId);
                if (assetsConfig.IsAnimateSticker(sticker, chatStickerCommand.Sticker))
                {
                    Load(AssetsType.Sticker, "Sticker", chatStickerCommand.Sticker, parallelLoader);
                }
                else
                {
                    Load(AssetsType.Sticker, "Sticker", chatStickerCommand.Sticker, parallelLoader, "template");
                    Load(AssetsType.StickerSprite, "Avatar", chatStickerCommand.Sticker, parallelLoader);
                }
            }
            else if (command is RoomCommand.ChatImageCommand chatImageCommand)
            {
                Load(AssetsType.Avatar, "Avatar", chatImageCommand.Avatar, parallelLoader);
                Load(AssetsType.CG, "Image", chatImageCommand.Image, parallelLoader);
            }
            else if (command is RoomCommand.ChatSystemMessageCommand chatSystemMessageCommand)
            {
                Load(AssetsType.ChatFrame, "Frame", chatSystemMessageCommand.Frame, parallelLoader);
            }
            else if (command is RoomCommand.ChatMessageCommand chatMessageCommand)
            {
                Load(AssetsType.Avatar, "Avatar", chatMessageCommand.Avatar, parallelLoader);
                // Every chat message requests a default frame: "default-me" for the avatar "me"
                // and "default" for others. Any other frame is requested as well, as a GameObject
                // when the config marks it as a frame object and as a sprite otherwise; both are
                // cached under "Frame".
                string defaultFrame = "default" + (chatMessageCommand.Avatar == "me" ? "-me" : "");
                Load(AssetsType.ChatFrame, "Frame", defaultFrame, parallelLoader);
                if (!chatMessageCommand.Frame.Equals("default") && !chatMessageCommand.Frame.Equals("default-me"))
                {
                    if (assetsConfig.IsChatFrameObject(chatMessageCommand.Frame))
                    {
                        Load(AssetsType.ChatFrame, "Frame", chatMessageCommand.Frame, parallelLoader);
                    }
                    else
                    {
                        Load(AssetsType.ChatFrameSprite, "Frame", chatMessageCommand.Frame, parallelLoader);
                    }
                    
                }
            }
            else if (command is RoomCommand.ChatChoiceCommand chatChoiceCommand)
            {
                Load(AssetsType.Avatar, "Avatar", chatChoiceCommand.Avatar, parallelLoader);
            }
            else if (command is RoomCommand.ConclusionImageCommand conclusionImageCommand)
            {
                Load(AssetsType.CG, "Image", conclusionImageCommand.Image, parallelLoader);
            }
            else if (command is RoomCommand.ConclusionMessageCommand conclusionMessageCommand)
            {
                Load(AssetsType.Chat, "Frame", conclusionMessageCommand.Frame, parallelLoader);
            }
            else if (command is RoomCommand.ChatBG chatBgCommand)
            {
                if (chatBgCommand.IsEmpty) continue;
                Load(AssetsType.BG, "BG", chatBgCommand.BG, parallelLoader);
            }
            else if (command is RoomCommand.OverrideAvatarCommand overrideAvatarCommand)
            {
                Load(AssetsType.Avatar, "Avatar", overrideAvatarCommand.Avatar, parallelLoader);
            }
            else if (command is RoomCommand.LightNovelImgCommand lightNovelImgCommand)
            {
                Load(AssetsType.CG, "Image", lightNovelImgCommand.Image, parallelLoader);   
            }
        }
        
        // Wait's callback raises OnLoaded before preloadedCallback, so event listeners run first.
        parallelLoader.Wait(() =>
        {
            OnLoaded?.Invoke();
            preloadedCallback?.Invoke();
        });
    }

    /// <summary>
    /// Looks up the key built from paramName and path, e.g. Get&lt;Sprite&gt;("BG", "forest") reads
    /// "BG-forest". A stored value of another type logs the type error and then the not-found
    /// error. Either way default is returned, which is null for the reference types cached here.
    /// </summary>
    public T Get<T>(string paramName, string path)
    {
        if (data.TryGetValue(MakeKey(paramName, path), out object result))
        {
            if(result is T asset)  return asset;
            Debug.LogErrorFormat("{0} {1} not invid type", paramName, path);
        }
        
        Debug.LogErrorFormat("{0} {1} not found", paramName, path);
        return default;
    }

    /// <summary>
    /// After Clear, CheckExist finds nothing, so the next Preload requests every asset again.
    /// </summary>
    public void Clear()
    {
        data.Clear();
    }

    private void AddToData<T>(T value, string paramName, string name)
    {
        // A null result is not cached, so the key stays free and a later Preload requests it
        // again.
        if (value == null) return;
        string key = MakeKey(paramName, name);
        // When two loads for one key are in flight at once, the first to finish is kept and the
        // other result is dropped.
        if (!data.ContainsKey(key))
        {
            data.Add(key, value);
        }
    }

    private string MakeKey(string param, string name)
    {
        return param + "-" + name;
    }

    void Load(AssetsType type, string paramName, string name, ParallelLoader pl, string overrideName = "")
    {
        // Only finished loads are in the cache, so the same key requested twice before the first
        // load arrives is loaded twice.
        if (CheckExist(paramName, name)) return;
        
        // overrideName replaces the path given to the loader but not the cache key, e.g. name
        // "hero" with override "template" loads "template" and caches it as "Character-hero".
        string path = !string.IsNullOrEmpty(overrideName) ? overrideName : name;

        switch (type)
        {
            case AssetsType.Avatar:
                // LoadAvatar resolves the name and picks the sprite path itself, so path and
                // overrideName play no part here.
                LoadAvatar(name, paramName, pl);
                break;
            case AssetsType.BG:
                // Each proxy comes from the ParallelLoader that Preload waits on and wraps the
                // storing callback; the result is stored under name, not path.
                assetsLoader.LoadBG(
                    path, 
                    pl.NewCallbackProxy<Sprite>(
                        (x) => AddToData(x, paramName, name)
                        )
                    );
                break;
            case AssetsType.BGM:
                assetsLoader.LoadBGM(
                    path, 
                    pl.NewCallbackProxy<AudioClip>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.CG:
                assetsLoader.LoadCG(
                    path, 
                    pl.NewCallbackProxy<Sprite>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.MiniCG:
                assetsLoader.LoadMiniCG(
                    path, 
                    pl.NewCallbackProxy<Sprite>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.Character:
                assetsLoader.LoadCharacter(
                    path, 
                    pl.NewCallbackProxy<GameObject>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.CharacterSprite:
                assetsLoader.LoadCharacterSprite(
                    path, 
                    pl.NewCallbackProxy<Sprite>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.Sound:
                assetsLoader.LoadSound(
                    path, 
                    pl.NewCallbackProxy<AudioClip>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.Sticker:
                assetsLoader.LoadSticker(
                    path, 
                    pl.NewCallbackProxy<GameObject>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.StickerSprite:
                assetsLoader.LoadStickerSprite(
                    path, 
                    pl.NewCallbackProxy<Sprite>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.ChatFrame:
                assetsLoader.LoadChatFrame(
                    path, 
                    pl.NewCallbackProxy<GameObject>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            case AssetsType.ChatFrameSprite:
                assetsLoader.LoadChatFrameSprite(
                    path, 
                    pl.NewCallbackProxy<Sprite>(
                        (x) => AddToData(x, paramName, name)
                    )
                );
                break;
            default:
                // A type without a case loads nothing and takes no proxy from the ParallelLoader.
                Debug.LogWarning($"Unhandled AssetsType: {type} for asset: {name}");
                break;
        }
    }

    private bool CheckExist(string paramName, string name)
    {
        string key = MakeKey(paramName, name);
        return data.ContainsKey(key);
    }


    /// <summary>
    /// Resolves "me" to avatarId when set, reads the sprite path from the avatar config and stores
    /// the result under the resolved name. For example, "me" with avatarId "p1" is cached as
    /// "Avatar-p1", so Get needs the resolved name.
    /// </summary>
    void LoadAvatar(string key, string paramName, ParallelLoader pl)
    {
        string avatar = key;
        if (key.Equals("me"))
        {
            avatar = string.IsNullOrEmpty(avatarId) ? key : avatarId;
        }
        AssetsConfig.AvatarData avatarData = assetsConfig.GetAvatarData(avatar);
        assetsLoader.LoadAvatar(
            avatarData.Sprite, 
            pl.NewCallbackProxy<Sprite>(
                (x) => AddToData(x, paramName, avatar)
            )
        );
    }

    /// <summary>
    /// Requests each non-empty corner decoration of both the player's bubble and the other bubble,
    /// eight at most, with the corner as param and the decoration as name. A decoration used by
    /// both bubbles at the same corner is stored once.
    /// </summary>
    public void LoadChatBubbleDecors()
    {
        AssetsConfig.ChatThemeData themeData = assetsConfig.GetChatThemeData();
        AssetsConfig.ChatThemeData.BubbleDatas bubbles = themeData.Bubbles;
        if (!string.IsNullOrEmpty(bubbles.MeBubble.Decoration.TopLeft))
        {
            LoadBubbleDecor("TopLeft", bubbles.MeBubble.Decoration.TopLeft);
        }

        if (!string.IsNullOrEmpty(bubbles.MeBubble.Decoration.TopRight))
        {
            LoadBubbleDecor("TopRight", bubbles.MeBubble.Decoration.TopRight);
        }

        if (!string.IsNullOrEmpty(bubbles.MeBubble.Decoration.BottomLeft))
        {
            LoadBubbleDecor("BottomLeft", bubbles.MeBubble.Decoration.BottomLeft);
        }

        if (!string.IsNullOrEmpty(bubbles.MeBubble.Decoration.BottomRight))
        {
            LoadBubbleDecor("BottomRight", bubbles.MeBubble.Decoration.BottomRight);
        }
        
        if (!string.IsNullOrEmpty(bubbles.OtherBubble.Decoration.TopLeft))
        {
            LoadBubbleDecor("TopLeft", bubbles.OtherBubble.Decoration.TopLeft);
        }

        if (!string.IsNullOrEmpty(bubbles.OtherBubble.Decoration.TopRight))
        {
            LoadBubbleDecor("TopRight", bubbles.OtherBubble.Decoration.TopRight);
        }

        if (!string.IsNullOrEmpty(bubbles.OtherBubble.Decoration.BottomLeft))
        {
            LoadBubbleDecor("BottomLeft", bubbles.OtherBubble.Decoration.BottomLeft);
        }

        if (!string.IsNullOrEmpty(bubbles.OtherBubble.Decoration.BottomRight))
        {
            LoadBubbleDecor("BottomRight", bubbles.OtherBubble.Decoration.BottomRight);
        }
    }

    private void LoadBubbleDecor(string paramName, string key)
    {
        // The callback goes straight to the loader with no ParallelLoader proxy, so Preload's Wait
        // and the events don't cover these loads.
        assetsLoader.LoadChatBubbleDecor(
            key, 
            (x) => AddToData(x, paramName, key)
        );
    }
}
