/*
 * Loads sprites, audio and UI prefabs by joining a category prefix and a name into a path, then
 * fetching it from an Addressables wrapper or, when none was given, from Unity's Resources. Most
 * image loaders fall back to a per-category default path when the named asset is missing, logging
 * a warning, while the other loaders throw from inside the load callback. UI prefabs always come
 * from Resources asynchronously, are instantiated under a blocking screen, and get a component
 * that releases the loaded asset when the instance is destroyed.
 */
using Dml.AddressableAssets;
using UnityEngine;
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = System.Object;

/// <summary>
/// Ties the release of loaded assets to a GameObject's lifetime by adding a component whose
/// OnDestroy releases them.
/// </summary>
public static class ResourceAutoRelease
{
    public static void Attach<T>(GameObject gameObject, params ILoadedAsset<T>[] loadedAsset) where T : UnityEngine.Object
    {
        gameObject.AddComponent<ResourceAutoReleaseInternal>().Setup(loadedAsset);
    }

    class ResourceAutoReleaseInternal : MonoBehaviour
    {
        Action release;

        /// <summary>
        /// The array is captured in the closure and released only at destruction; null entries are
        /// skipped.
        /// </summary>
        public void Setup<T>(params ILoadedAsset<T>[] loadedAsset) where T : UnityEngine.Object
        {
            release = () =>
            {
                foreach (var item in loadedAsset)
                {
                    item?.Release();
                }
            };
        }

        /// <summary>
        /// Unity calls this when the GameObject or the component is destroyed, so the attached
        /// assets are released then.
        /// </summary>
        void OnDestroy()
        {
            release?.Invoke();
        }
    }
}

public class ResourceLoader
{
    private const string DefaultCG = "cg/default";
    private const string DefaultMiniCG = "minicg/default";
    private const string DefaultCollection = "gallery/default";
    private const string DefaultBanner = "banner/default";
    private const string DefaultStory = "story-thumbnail/default";
    private const string DefaultContinueStory = "story-thumbnail/default_continue";
    private const string DefaultChatBackground = "chat/background/default";
    private const string DefaultShop = "shop/default";

    private readonly Database database;

    /// <summary>
    /// Null when built with the parameterless constructor; Load then falls back to synchronous
    /// Resources loads.
    /// </summary>
    readonly Dml.AddressableAssets.Addressables addressables;

    readonly AddressableLoadFailHandle loadFailHandle;

    public ResourceLoader(Dml.AddressableAssets.Addressables addressables, AddressableLoadFailHandle loadFailHandle, Database database)
    {
        this.addressables = addressables;
        this.loadFailHandle = loadFailHandle;
        this.database = database;
    }

    /// <summary>
    /// Leaves every field null, so loads use Resources and the two dependency methods can't be
    /// used.
    /// </summary>
    public ResourceLoader()
    {
    }

    void LoadAddressables<T>(string targetResource, Action<T> actionCallback) where T : UnityEngine.Object
    {
        // Only the loaded asset reaches the callback; the load result with its release is not
        // kept.
        addressables.LoadAsset<T>(targetResource, r => actionCallback.Invoke(r.Asset));
    }

    public void LoadResources<T>(string targetResource, Action<ILoadedAsset<T>> actionCallback) where T : UnityEngine.Object
    {
        var loadingResource = Resources.LoadAsync<T>(targetResource);
        loadingResource.completed += _ =>
        {
            // The callback gets a wrapper, or null when no asset was loaded.
            actionCallback.Invoke(loadingResource.asset != null ? new ResourcesLoadedAsset<T>(loadingResource.asset as T) : null);
        };
    }

    void Load<T>(string targetResource, Action<T> actionCallback) where T : UnityEngine.Object
    {
        // Without Addressables this path is synchronous, so the callback runs before Load returns,
        // and a missing asset reaches it as null instead of throwing.
        if (addressables == null)
        {
            LoadFromResource(targetResource, actionCallback);
            return;
        }

        LoadAddressables<T>(targetResource, x =>
        {
            if (x != null)
            {
                actionCallback.Invoke(x);
            }
            else
            {
                // Thrown from inside the load callback rather than from Load itself.
                throw new Exception("resource " + targetResource + "(" + typeof(T).Name + ") not found");
            }
        });
    }

    /// <summary>
    /// Tries targetResource, then defaultResource: LoadNovelCG("x") asks for "cg/x" and, if that is
    /// missing, logs a warning and loads "cg/default". Only a missing default throws.
    /// </summary>
    void Load<T>(string targetResource, string defaultResource, Action<T> actionCallback) where T : UnityEngine.Object
    {
        if (addressables == null)
        {
            LoadFromResource(targetResource, (T x) =>
            {
                if (x != null)
                {
                    actionCallback.Invoke(x);
                    return;
                }

                Debug.LogWarningFormat("resource " + targetResource + "(" + typeof(T).Name + ") not found");
                LoadFromResource(defaultResource, (T y) =>
                {
                    if (y != null)
                    {
                        actionCallback.Invoke(y);
                        return;
                    }

                    throw new Exception("default resource " + defaultResource + "(" + typeof(T).Name + ") not found");
                });
            });

            return;
        }

        LoadAddressables<T>(targetResource, (T x) =>
        {
            if (x != null)
            {
                actionCallback.Invoke(x);
                return;
            }

            Debug.LogWarningFormat("resource " + targetResource + "(" + typeof(T).Name + ") not found");
            LoadAddressables<T>(defaultResource, (T y) =>
            {
                if (y != null)
                {
                    actionCallback.Invoke(y);
                    return;
                }

                throw new Exception("default resource " + defaultResource + "(" + typeof(T).Name + ") not found");
            });
        });
    }

    void LoadFromResource<T>(string targetResource, Action<T> actionCallback) where T : UnityEngine.Object
    {
        var data = Resources.Load<T>(targetResource);
        // Unity's bool conversion is false for a null or destroyed object, in which case the
        // callback gets null.
        if (data)
        {
            actionCallback.Invoke(data);
            return;
        }

        actionCallback.Invoke(null);
    }

    public void LoadCollection(string name, Action<Sprite> callback)
    {
        Load<Sprite>("gallery/" + name, DefaultCollection, callback);
    }

    /// <summary>
    /// Sound, BGM, currency, avatar, flag and promotion loads have no default, so with Addressables
    /// a missing asset throws.
    /// </summary>
    public void LoadSound(string name, Action<AudioClip> callback)
    {
        Load("sound/" + name, callback);
    }

    public void LoadBGM(string name, Action<AudioClip> callback)
    {
        Load("bgm/" + name, callback);
    }

    public void LoadNovelCG(string name, Action<Sprite> callback)
    {
        Load("cg/" + name, DefaultCG, callback);
    }

    public void LoadNovelImage(string name, Action<Sprite> callback)
    {
        Load("minicg/" + name, DefaultMiniCG, callback);
    }

    public void LoadBanner(string name, Action<Sprite> callback)
    {
        Load("banner/" + name, DefaultBanner, callback);
    }

    public void LoadStoryThumbnail(string name, Action<Sprite> callback)
    {
        Load("story-thumbnail/" + name, DefaultStory, callback);
    }

    /// <summary>
    /// Same folder as story thumbnails but with a different default image.
    /// </summary>
    public void LoadContinueStoryThumbnail(string name, Action<Sprite> callback)
    {
        Load("story-thumbnail/" + name, DefaultContinueStory, callback);
    }

    public void LoadChatBackground(string name, Action<Sprite> callback)
    {
        Load("chat/background/" + name, DefaultChatBackground, callback);
    }

    public void LoadShop(string name, Action<Sprite> callback)
    {
        Load("shop/" + name, DefaultShop, callback);
    }

    public void LoadCurrency(string name, Action<Sprite> callback)
    {
        Load("currency/" + name, callback);
    }

    public void LoadAvatar(string name, Action<Sprite> callback)
    {
        Load("avatar/" + name, callback);
    }

    public void LoadFlag(Database.Language language, Action<Sprite> callback)
    {
        // The enum is appended by its member name through string concatenation.
        Load("flag/" + language, callback);
    }

    public void LoadPromotionBanner(string name, Action<Sprite> callback)
    {
        Load("promotion/" + name, callback);
    }

    void LoadUI(string name, Action<ILoadedAsset<GameObject>> callback)
    {
        // UI prefabs come from the ISP/Prefabs folder in Resources whether or not Addressables are
        // set.
        LoadResources("ISP/Prefabs/" + name, callback);
    }

    /// <summary>
    /// A blocking screen covers input until the prefab loads. If the load fails this throws; the
    /// screen goes in either case, also when the callback throws.
    /// </summary>
    public void LoadAndNewUI(string name, Action<GameObject> callback, Transform parent = null)
    {
        var blockingScreen = Utility.CreateBlockingScreen();
        LoadUI(name, loaded =>
        {
            if (loaded == null)
            {
                UnityEngine.Object.Destroy(blockingScreen);
                throw new Exception("ui resource missing : " + name);
            }
            
            // Unity's bool check on parent picks root-level instantiation when it is null.
            var result = parent ? UnityEngine.Object.Instantiate(loaded.Asset, parent) : UnityEngine.Object.Instantiate(loaded.Asset);
            // Ties the loaded prefab's release to the new instance; for a Resources load that
            // release does nothing.
            ResourceAutoRelease.Attach(result, loaded);

            UnityEngine.Object.Destroy(blockingScreen);
            callback?.Invoke(result);
        });
    }

    /// <summary>
    /// Both dependency methods need the Addressables-backed constructor, since they call
    /// addressables directly.
    /// </summary>
    public AsyncOperationHandle<long> GetDependenciesSize(string[] key)
    {
        return addressables.GetDependenciesSize(key);
    }

    public AsyncOperationHandle LoadDependencies(string[] key)
    {
        return addressables.LoadDependencies(key, true);
    }

    /// <summary>
    /// Adapts an Addressables load result to ILoadedAsset, forwarding both the asset and its
    /// release.
    /// </summary>
    class AddressablesLoadedAsset<T> : ILoadedAsset<T> where T : UnityEngine.Object
    {
        private readonly LoadedAsset<T> loadedAsset;

        public AddressablesLoadedAsset(LoadedAsset<T> loadedAsset)
        {
            this.loadedAsset = loadedAsset;
        }

        public T Asset => loadedAsset.Asset;

        public void Release()
        {
            loadedAsset.Release();
        }
    }

    /// <summary>
    /// Resources loads have nothing to release here, so Release is empty and the asset stays loaded
    /// until Unity unloads it.
    /// </summary>
    class ResourcesLoadedAsset<T> : ILoadedAsset<T> where T : UnityEngine.Object
    {
        public ResourcesLoadedAsset(T result)
        {
            this.result = result;
        }

        public T Asset => result;

        public void Release()
        {
        }
        
        readonly T result;
    }
}
