/*
 * Loads named assets through an addressables helper at the path "prefix/name", where the prefix is
 * picked by the AssetsType position. Loaded handles are kept in per-type caches keyed by asset
 * type and name. The first request for a key starts the load and records its callback in the
 * loading table; later requests for that key join the same list, and every waiter receives the
 * result once it arrives. When the helper finds nothing, a per-type fallback loads a default
 * asset, or first retries the same path through a second addressables source, and the result is
 * cached under the requested name. Dispose releases every cached handle.
 */
using System;
using System.Collections.Generic;
using Resource;
using UnityEngine;

public class RemoteAssetsLoader : AssetsLoader, IDisposable {
    /// <summary>
    /// Indexed by (int)AssetsType, so the entries must stay in the enum's order. Some positions
    /// share a prefix, as "character" and "sticker" each appear twice.
    /// </summary>
    private static readonly string[] AssetsTypePrefix = {
        "avatar",
        "bg",
        "bgm",
        "cg",
        "minicg",
        "character",
        "character",
        "sound",
        "sticker",
        "sticker",
        "gallery",
        "cover",
        "chat",
        "chat/background",
        "chat/header",
        "chat/bubble-decoration",
        "chat-screen",
        "configs",
        "relation-icon"
    };

    /// <summary>
    /// The primary loader used by Load; the Fallback instance gets the separate Addressables object
    /// passed to the constructor.
    /// </summary>
    private readonly AddressableExHelper addressables;
    private readonly Fallback fallback;

    /// <summary>
    /// One dictionary per AssetsType value, sized from the enum so adding an enum member grows the
    /// arrays automatically. Entries are keyed by asset type and name.
    /// </summary>
    private readonly Dictionary<(Type, string), object>[] cache =
        new Dictionary<(Type, string), object>[Enum.GetValues(typeof(AssetsType)).Length];

    /// <summary>
    /// Requests in flight, one table per AssetsType. Each key maps to the callbacks waiting for it,
    /// stored as object because one dictionary holds Action&lt;T&gt; for several T. A key is
    /// present from its first request until Callback removes it.
    /// </summary>
    private readonly Dictionary<(Type, string), List<object>>[] loading =
        new Dictionary<(Type, string), List<object>>[Enum.GetValues(typeof(AssetsType)).Length];

    public RemoteAssetsLoader(AddressableExHelper addressablesEx, Dml.AddressableAssets.Addressables addressables) {
        this.addressables = addressablesEx;
        this.fallback = new Fallback(addressables);
        for (var i = 0; i < this.cache.Length; i++) {
            this.cache[i] = new Dictionary<(Type, string), object>();
        }

        for (var i = 0; i < this.loading.Length; i++) {
            this.loading[i] = new Dictionary<(Type, string), List<object>>();
        }
    }

    /// <summary>
    /// Each public loader names its AssetsType and the Fallback method used when the primary load
    /// finds nothing. The callback may run at once from the cache or later, when the load
    /// completes.
    /// </summary>
    public void LoadAvatar(string name, Action<Sprite> callback) {
        this.Load(AssetsType.Avatar, name, callback, this.fallback.LoadAvatar);
    }

    public void LoadBG(string name, Action<Sprite> callback) {
        this.Load(AssetsType.BG, name, callback, this.fallback.LoadBG);
    }

    public void LoadBGM(string name, Action<AudioClip> callback) {
        this.Load(AssetsType.BGM, name, callback, this.fallback.LoadBGM);
    }

    public void LoadCG(string name, Action<Sprite> callback) {
        this.Load(AssetsType.CG, name, callback, this.fallback.LoadCG);
    }

    public void LoadMiniCG(string name, Action<Sprite> callback) {
        this.Load(AssetsType.MiniCG, name, callback, this.fallback.LoadMiniCG);
    }

    public void LoadCharacter(string name, Action<GameObject> callback) {
        this.Load(AssetsType.Character, name, callback, this.fallback.LoadCharacter);
    }

    public void LoadCharacterSprite(string name, Action<Sprite> callback) {
        this.Load(AssetsType.CharacterSprite, name, callback, this.fallback.LoadModelSprite);
    }

    public void LoadSound(string name, Action<AudioClip> callback) {
        this.Load(AssetsType.Sound, name, callback, this.fallback.LoadSound);
    }

    public void LoadSticker(string name, Action<GameObject> callback) {
        this.Load(AssetsType.Sticker, name, callback, this.fallback.LoadSticker);
    }

    public void LoadStickerSprite(string name, Action<Sprite> callback) {
        this.Load(AssetsType.StickerSprite, name, callback, this.fallback.LoadStickerSprite);
    }

    public void LoadGallery(string name, Action<Sprite> callback) {
        this.Load(AssetsType.Gallery, name, callback, this.fallback.LoadGallery);
    }

    public void LoadCover(string name, Action<Sprite> callback) {
        this.Load(AssetsType.Cover, name, callback, this.fallback.LoadCover);
    }

    /// <summary>
    /// LoadChatFrame, LoadChatFrameSprite and LoadChatBackground all use AssetsType.Chat; the two
    /// sprite loaders share one cache entry and one waiting list per name, the frame object has its
    /// own.
    /// </summary>
    public void LoadChatFrame(string name, Action<GameObject> callback) {
        this.Load(AssetsType.Chat, name, callback, this.fallback.LoadChatFrame);
    }

    public void LoadChatFrameSprite(string name, Action<Sprite> callback) {
        this.Load(AssetsType.Chat, name, callback, this.fallback.LoadChatFrameSprite);
    }

    public void LoadChatBackground(string name, Action<Sprite> callback) {
        this.Load(AssetsType.Chat, name, callback, this.fallback.LoadChatBackground);
    }

    public void LoadChatBackgroundV2(string name, Action<Sprite> callback) {
        this.Load(AssetsType.ChatBackground, name, callback, this.fallback.LoadChatBackgroundV2);
    }

    public void LoadChatHeader(string name, Action<Sprite> callback) {
        this.Load(AssetsType.ChatHeader, name, callback, this.fallback.LoadChatHeader);
    }

    public void LoadChatBubbleDecor(string name, Action<Sprite> callback) {
        this.Load(AssetsType.ChatBubbleDecoration, name, callback, this.fallback.LoadChatBubbleDecor);
    }

    public void LoadRelationIcon(string name, Action<Sprite> callback) {
        this.Load(AssetsType.RelationIcon, name, callback, this.fallback.LoadRelationIcon);
    }

    /// <summary>
    /// Passes no fallback, so a missing config reaches every waiter as null and is not cached; the
    /// next request tries the load again.
    /// </summary>
    public void LoadConfigs(string name, Action<TextAsset> callback) {
        this.Load(AssetsType.Configs, name, callback);
    }

    /// <summary>
    /// The key includes typeof(T), so a Sprite and a GameObject with the same name and type are
    /// loaded and cached separately.
    /// </summary>
    private void Load<T>(AssetsType type, string name, Action<T> callback, Action<string, Action<IAssetsCache<T>>> fallback = null) where T : UnityEngine.Object {
        // The "is" check is needed because the cache holds objects.
        if (this.cache[(int)type].TryGetValue((typeof(T), name), out var obj) && obj is IAssetsCache<T> cache) {
            // A cache hit invokes the callback synchronously, before Load returns.
            callback?.Invoke(cache.Asset);
            return;
        }

        if (this.loading[(int)type].ContainsKey((typeof(T), name))) {
            this.loading[(int)type][(typeof(T), name)].Add(callback);
            return;
        }

        // The waiting list is created with this first callback before the load starts, so a load
        // that completes synchronously still finds it.
        this.loading[(int)type].Add((typeof(T), name), new List<object> { callback });

        // The path is the type's prefix, a slash and the name; prefix "bg" with name "x" gives
        // "bg/x".
        this.addressables.LoadAsset<T>($"{AssetsTypePrefix[(int)type]}/{name}", result => { this.Callback(type, name, result, callback, fallback); });
    }

    private void Callback<T>(AssetsType type, string name, Dml.AddressableAssets.LoadedAsset<T> result, Action<T> callback, Action<string, Action<IAssetsCache<T>>> fallback) where T : UnityEngine.Object {
        // On success the handle is wrapped in AssetsCache and cached before the waiters are told,
        // so a waiter that requests the name again gets a cache hit.
        if (result.Asset != null) {
            this.cache[(int)type].Add((typeof(T), name), new AssetsCache<T>(result));
            this.Callback(type, name, result.Asset);
        } else if (fallback == null) {
            // default(T) is null here because T is a Unity object. Nothing is cached, so the next
            // request starts a fresh load.
            this.Callback(type, name, default(T));
        } else {
            // The fallback result goes to FallbackCallback, which fills the cache entry and the
            // waiting list for the requested name, not for the default's path.
            fallback?.Invoke(name, fallbackresult => { this.FallbackCallback(type, name, fallbackresult, callback); });
        }
    }

    /// <summary>
    /// Takes the list of waiters for this name off the loading table, then sends the result to
    /// each, so a waiter may ask for the name again. If nothing is waiting, nothing happens.
    /// </summary>
    private void Callback<T>(AssetsType type, string name, T result) {
        if (this.loading[(int)type].Remove((typeof(T), name), out var list)) {
            // Each waiter was stored as an object; the key's type makes every one an Action<T>.
            foreach (Action<T> action in list) {
                action?.Invoke(result);
            }
        }
    }

    private void FallbackCallback<T>(AssetsType type, string name, IAssetsCache<T> fallbackresult, Action<T> callback) where T : UnityEngine.Object {
        if (fallbackresult != null) {
            // A default asset is cached under the requested name, so later requests for that name
            // get it from the cache without retrying the real asset.
            this.cache[(int)type].Add((typeof(T), name), fallbackresult);
            this.Callback(type, name, fallbackresult.Asset);
        } else {
            // A null from the fallback leaves the cache empty for this key, so a later request
            // tries the primary load again.
            this.Callback(type, name, default(T));
        }
    }

    /// <summary>
    /// Only the cache tables are emptied; the loading tables are left as they are.
    /// </summary>
    public void Dispose() {
        foreach (var dict in this.cache) {
            foreach (var value in dict) {
                // IAssetsCache<T> is not covariant, so the object test matches only caches built
                // for object. Each asset type this class loads (TextAsset, Sprite, GameObject,
                // AudioClip) has its own branch.
                if (value.Value is IAssetsCache<object> cacheObject) {
                    cacheObject.Release();
                } else if (value.Value is IAssetsCache<TextAsset> cacheTextAsset) {
                    cacheTextAsset.Release();
                } else if (value.Value is IAssetsCache<Sprite> cacheSprite) {
                    cacheSprite.Release();
                } else if (value.Value is IAssetsCache<GameObject> cacheGameObject) {
                    cacheGameObject.Release();
                } else if (value.Value is IAssetsCache<AudioClip> cacheAudio) {
                    cacheAudio.Release();
                }
            }

            dict.Clear();
        }
    }

    /// <summary>
    /// Offers two strategies. LoadDefault goes straight to the type's default asset, while
    /// LoadFallback first retries the same "prefix/name" path through the Addressables instance and
    /// only then loads the default. Both hand back a FallbackAssetsCache, or null when nothing
    /// loads.
    /// </summary>
    private class Fallback {
        /// <summary>
        /// Default asset names, matched to AssetsType by position like AssetsTypePrefix; the
        /// default path combines the prefix and the default name at the same position.
        /// </summary>
        private static readonly string[] AssetsTypeDefault = {
            "default",
            "default",
            "default",
            "default",
            "default",
            "default",
            "default-default",
            "default",
            "default",
            "default-default",
            "default",
            "default",
            "default",
            "default",
            "default",
            "default",
            "default",
            "default",
            "default",
            "default",
            "default"
        };

        private readonly Dml.AddressableAssets.Addressables addressables;

        public Fallback(Dml.AddressableAssets.Addressables addressablesBundle) {
            this.addressables = addressablesBundle;
        }

        public void LoadAvatar(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.Avatar, name, callback);
        }

        public void LoadBG(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.BG, name, callback);
        }

        public void LoadBGM(string name, Action<IAssetsCache<AudioClip>> callback) {
            this.LoadDefault(AssetsType.BGM, name, callback);
        }

        public void LoadCG(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.CG, name, callback);
        }

        public void LoadMiniCG(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.MiniCG, name, callback);
        }

        /// <summary>
        /// LoadCharacter, LoadSound, LoadSticker, LoadChatFrame, LoadChatFrameSprite and
        /// LoadChatBackground use LoadFallback; the other loaders here go straight to the default.
        /// </summary>
        public void LoadCharacter(string name, Action<IAssetsCache<GameObject>> callback) {
            this.LoadFallback(AssetsType.Character, name, callback);
        }

        public void LoadModelSprite(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.CharacterSprite, name, callback);
        }

        public void LoadSound(string name, Action<IAssetsCache<AudioClip>> callback) {
            this.LoadFallback(AssetsType.Sound, name, callback);
        }


        public void LoadSticker(string name, Action<IAssetsCache<GameObject>> callback) {
            this.LoadFallback(AssetsType.Sticker, name, callback);
        }

        public void LoadStickerSprite(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.StickerSprite, name, callback);
        }

        public void LoadGallery(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.Gallery, name, callback);
        }

        public void LoadCover(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.Cover, name, callback);
        }

        public void LoadChatFrame(string name, Action<IAssetsCache<GameObject>> callback) {
            this.LoadFallback(AssetsType.Chat, name, callback);
        }

        public void LoadChatFrameSprite(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadFallback(AssetsType.Chat, name, callback);
        }

        public void LoadChatBackground(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadFallback(AssetsType.Chat, name, callback);
        }

        public void LoadChatBackgroundV2(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.ChatBackground, name, callback);
        }

        public void LoadChatHeader(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.ChatHeader, name, callback);
        }

        public void LoadChatBubbleDecor(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.ChatBubbleDecoration, name, callback);
        }
        
        public void LoadRelationIcon(string name, Action<IAssetsCache<Sprite>> callback) {
            this.LoadDefault(AssetsType.RelationIcon, name, callback);
        }

        private void LoadFallback<T>(AssetsType type, string name, Action<IAssetsCache<T>> callback) where T : UnityEngine.Object {
            Debug.LogWarning($"Fallback {type} name {name}");
            Debug.Log("Asset = " + AssetsTypePrefix[(int)type] + "/" + name);
            // The same path the primary loader tried, now through the other Addressables source.
            this.addressables.LoadAsset<T>($"{AssetsTypePrefix[(int)type]}/{name}", result => {
                if (result.Asset != null) {
                    callback?.Invoke(new FallbackAssetsCache<T>(result));
                    return;
                }

                // A miss here falls through to the type's default asset, with the same callback.
                this.LoadDefault(type, name, callback);
            });
        }

        private void LoadDefault<T>(AssetsType type, string name, Action<IAssetsCache<T>> callback) where T : UnityEngine.Object {
            Debug.LogWarning($"Assets {type} name {name} not found");
            // The prefix and the default name come from the same position in both arrays; prefix
            // "bg" with default "default" gives "bg/default".
            this.addressables.LoadAsset<T>($"{AssetsTypePrefix[(int)type]}/{AssetsTypeDefault[(int)type]}", defaultresult => {
                if (defaultresult != null) {
                    // Both failure shapes end as null: no result object at all, or a result whose
                    // Asset is null.
                    callback?.Invoke(defaultresult.Asset != null ? new FallbackAssetsCache<T>(defaultresult) : null);
                } else {
                    Debug.LogWarning($"Assets {type} default not found");
                    callback?.Invoke(null);
                }
            });
        }
    }

    /// <summary>
    /// Cache entry for an asset found on the primary path; Release frees the wrapped handle.
    /// </summary>
    private class AssetsCache<T> : IAssetsCache<T> {
        private readonly Dml.AddressableAssets.LoadedAsset<T> loaded;

        public AssetsCache(Dml.AddressableAssets.LoadedAsset<T> loaded) {
            this.loaded = loaded;
        }

        public T Asset => this.loaded.Asset;

        public void Release() {
            this.loaded.Release();
        }
    }

    /// <summary>
    /// Same shape as AssetsCache but used for handles loaded by Fallback; Dispose releases both
    /// kinds the same way.
    /// </summary>
    private class FallbackAssetsCache<T> : IAssetsCache<T> {
        private readonly Dml.AddressableAssets.LoadedAsset<T> loaded;

        public FallbackAssetsCache(Dml.AddressableAssets.LoadedAsset<T> loadedAsset) {
            this.loaded = loadedAsset;
        }

        public T Asset => this.loaded.Asset;

        public void Release() {
            this.loaded.Release();
        }
    }

    /// <summary>
    /// The common view of both cache kinds, so one cache table can hold either, hand out the asset
    /// and release it.
    /// </summary>
    private interface IAssetsCache<T> {
        T Asset { get; }

        void Release();
    }
}
