// Stand-in for the maker's addressables library (Dml.AddressableAssets): the instance over one external
// project catalog (a sub-folder of Addressables.ExternalEntryPoint), the loaded-asset handles and the
// IAddressables interface.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Dml.AddressableAssets
{
    public class LoadedAsset<T>
    {
        private Action release;

        internal LoadedAsset(string key, T asset, Action retry, Action release)
        {
            Key = key;
            Asset = asset;
            Retry = retry;
            this.release = release;
        }

        public string Key { get; }
        public T Asset { get; }
        /// <summary>Set only when the catalog could not be reached: loads the same key again.</summary>
        public Action Retry { get; }

        /// <summary>Hands the asset back (the first call only); the last handle on a key unloads it.</summary>
        public void Release()
        {
            Action r = release;
            release = null;
            r?.Invoke();
        }
    }

    /// <summary>Every asset under a folder key; Asset holds them.</summary>
    public class LoadedAssets<T> : LoadedAsset<T[]>
    {
        internal LoadedAssets(string key, T[] assets, Action retry, Action release) : base(key, assets, retry, release) { }
    }

    public interface IAddressables
    {
        void LoadAsset<T>(string key, Action<LoadedAsset<T>> callback) where T : Object;
        void LoadAsset<T>(string[] key, Action<LoadedAsset<T>[]> callback) where T : Object;
        void LoadAssets<T>(string key, Action<LoadedAssets<T>> callback) where T : Object;
        void LoadScene(string key, Action<LoadedAsset<SceneInstance>> callback, LoadSceneMode loadMode = LoadSceneMode.Additive, bool activeOnLoad = true);
        AsyncOperationHandle<long> GetDependenciesSize(string key);
        AsyncOperationHandle<long> GetDependenciesSize(string[] key);
        AsyncOperationHandle LoadDependencies(string key, bool autoReleaseHandle = true);
        AsyncOperationHandle LoadDependencies(string[] key, bool autoReleaseHandle = true);
        void Instantiate(string key, Action<GameObject> callback);
        void Instantiate(string key, Transform parent, bool instantiateInWorldSpace, Action<GameObject> callback);
        void Instantiate(string key, Vector3 position, Quaternion rotation, Transform parent, Action<GameObject> callback);
        void Instantiate(string key, InstantiationParameters instantiateParameters, Action<GameObject> callback);
    }

    public class AddressablesEx : AddressablesCatalog, IAddressables
    {
        private readonly string folder;

        internal AddressablesEx(string folder) { this.folder = folder; }

        protected override string Folder => folder;

        public void LoadAsset<T>(string[] key, Action<LoadedAsset<T>[]> callback) where T : Object
        {
            NextFrame(() => callback?.Invoke(key.Select(k => LoadNow<T>(k, () => LoadAsset(key, callback))).ToArray()));
        }

        public void LoadAssets<T>(string key, Action<LoadedAssets<T>> callback) where T : Object
        {
            NextFrame(() =>
            {
                if (!Directory.Exists(folder))
                {
                    callback?.Invoke(new LoadedAssets<T>(key, null, () => LoadAssets(key, callback), null));
                    return;
                }
                LoadedAsset<T>[] items = Files(new[] { key })
                    .Select(f => LoadNow<T>(Path.ChangeExtension(Path.GetRelativePath(folder, f), null).Replace('\\', '/'), null))
                    .Where(a => a.Asset != null).ToArray();
                callback?.Invoke(new LoadedAssets<T>(key, items.Select(a => a.Asset).ToArray(), null, () => { foreach (var a in items) a.Release(); }));
            });
        }

        /// <summary>Scenes are the builders the host registered by name; a name with none gives an empty instance.</summary>
        public void LoadScene(string key, Action<LoadedAsset<SceneInstance>> callback, LoadSceneMode loadMode = LoadSceneMode.Additive, bool activeOnLoad = true)
        {
            if (!EngineHost.HasScene(key))
            {
                NextFrame(() => callback?.Invoke(new LoadedAsset<SceneInstance>(key, default, null, null)));
                return;
            }
            AsyncOperation op = loadMode == LoadSceneMode.Single ? SceneManager.LoadSceneAsync(key) : new AsyncOperation(() => EngineHost.BuildScene(key));
            op.completed += _ => callback?.Invoke(new LoadedAsset<SceneInstance>(key, new SceneInstance(), null, null));
        }

        public AsyncOperationHandle<long> GetDependenciesSize(string key) => GetDependenciesSize(new[] { key });

        public AsyncOperationHandle LoadDependencies(string key, bool autoReleaseHandle = true) => LoadDependencies(new[] { key }, autoReleaseHandle);

        public void Instantiate(string key, Action<GameObject> callback) => Instantiate(key, null, false, callback);

        public void Instantiate(string key, InstantiationParameters instantiateParameters, Action<GameObject> callback) =>
            Instantiate(key, instantiateParameters.Parent, instantiateParameters.InstantiateInWorldSpace, callback);

        public void Instantiate(string key, Vector3 position, Quaternion rotation, Transform parent, Action<GameObject> callback) =>
            Instantiate(key, parent, true, go =>
            {
                if (go) go.transform.position = position;
                callback?.Invoke(go);
            });

        /// <summary>Loads the prefab at key and hands a copy (null when missing); the prefab stays loaded for the copy.</summary>
        public void Instantiate(string key, Transform parent, bool instantiateInWorldSpace, Action<GameObject> callback)
        {
            LoadAsset<GameObject>(key, loaded => callback?.Invoke(loaded.Asset ? Object.Instantiate(loaded.Asset, parent, instantiateInWorldSpace) : null));
        }
    }
}
