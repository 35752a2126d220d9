// Stand-in for the maker's addressables library (Dml.AddressableAssets): catalog folders stand in for
// the asset server. A file "<key>.<any ext>" in the folder (or a prefab the host registered at key) is
// the asset; a key with no file gives a null asset and no retry; a folder that can't be reached gives a
// null asset with a Retry that loads again. Loads complete on a later frame of the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = UnityEngine.Object;

namespace Dml.AddressableAssets
{
    public enum Status { Success, Fail }

    /// <summary>
    /// Loads from one catalog folder. A loaded asset is shared by every handle on its key and counted;
    /// releasing the last handle unloads (destroys) it, as Addressables.Release does.
    /// </summary>
    public abstract class AddressablesCatalog
    {
        /// <summary>The files already downloaded to the device's cache.</summary>
        private static readonly HashSet<string> downloaded = new HashSet<string>();
        private readonly Dictionary<(string, Type), (Object asset, int refs)> loaded = new Dictionary<(string, Type), (Object, int)>();

        protected abstract string Folder { get; }

        internal static void NextFrame(Action action) => EngineHost.frameStart.Add(action);

        public void LoadAsset<T>(string key, Action<LoadedAsset<T>> callback) where T : Object
        {
            NextFrame(() => callback?.Invoke(LoadNow<T>(key, () => LoadAsset(key, callback))));
        }

        internal LoadedAsset<T> LoadNow<T>(string key, Action retry) where T : Object
        {
            if (!Directory.Exists(Folder)) return new LoadedAsset<T>(key, null, retry, null);
            var id = (key, typeof(T));
            if (!loaded.TryGetValue(id, out var entry)) entry = (EngineHost.LoadAssetFile(Folder, key, typeof(T)), 0);
            if (!entry.asset) return new LoadedAsset<T>(key, null, null, null);
            loaded[id] = (entry.asset, entry.refs + 1);
            return new LoadedAsset<T>(key, (T)entry.asset, null, () => Unload(id));
        }

        private void Unload((string, Type) id)
        {
            var entry = loaded[id];
            if (entry.refs > 1)
            {
                loaded[id] = (entry.asset, entry.refs - 1);
                return;
            }
            loaded.Remove(id);
            Object.DestroyImmediate(entry.asset is Component c ? c.gameObject : entry.asset);
        }

        /// <summary>The files a key stands for: "key.any-ext", or every file under the folder "key".</summary>
        internal IEnumerable<string> Files(IEnumerable<string> keys)
        {
            foreach (string key in keys)
            {
                string path = Path.Combine(Folder, key);
                string dir = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
                if (!Directory.Exists(dir)) continue;
                foreach (string file in Directory.EnumerateFiles(dir, "*", dir == path ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                    if (dir == path || Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path)) yield return file;
            }
        }

        /// <summary>The byte size of the keys' files not downloaded yet.</summary>
        public AsyncOperationHandle<long> GetDependenciesSize(string[] key)
        {
            var op = new ResourceOperation();
            NextFrame(() =>
            {
                bool reached = Directory.Exists(Folder);
                op.Finish(reached ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed,
                    reached ? Files(key).Where(f => !downloaded.Contains(f)).Sum(f => new FileInfo(f).Length) : 0L);
            });
            return new AsyncOperationHandle<long>(op);
        }

        /// <summary>Downloads the keys' files one a frame; PercentComplete follows.</summary>
        public AsyncOperationHandle LoadDependencies(string[] key, bool autoReleaseHandle)
        {
            var op = new ResourceOperation();
            List<string> left = null;
            int total = 0;
            void Step()
            {
                if (!Directory.Exists(Folder))
                {
                    op.Finish(AsyncOperationStatus.Failed, null);
                    return;
                }
                left ??= Files(key).Where(f => !downloaded.Contains(f)).ToList();
                total = Math.Max(total, left.Count);
                if (left.Count == 0)
                {
                    op.Finish(AsyncOperationStatus.Succeeded, null);
                    return;
                }
                downloaded.Add(left[0]);
                left.RemoveAt(0);
                op.percent = 1f - (float)left.Count / total;
                NextFrame(Step);
            }
            NextFrame(Step);
            return new AsyncOperationHandle(op);
        }
    }

    public class Addressables : AddressablesCatalog
    {
        private static string entryPoint;
        private static string externalEntryPoint;

        /// <summary>The bundle catalog's location (host-set; defaults to the folder Addressables in the engine's asset folder).</summary>
        public static string EntryPoint
        {
            get => entryPoint ?? Path.Combine(EngineHost.AssetFolder ?? ".", "Addressables");
            set => entryPoint = value;
        }

        /// <summary>Where the external project catalogs live, one sub-folder a prefix (host-set; defaults to the folder External in the engine's asset folder).</summary>
        public static string ExternalEntryPoint
        {
            get => externalEntryPoint ?? Path.Combine(EngineHost.AssetFolder ?? ".", "External");
            set => externalEntryPoint = value;
        }

        protected override string Folder => EntryPoint;

        /// <summary>Hands over the external catalog "prefix" with Success, or Fail with a retry when it can't be reached.</summary>
        public void LoadExternalProjectCatalog(string prefix, Action<Status, AddressablesEx, Action> callback)
        {
            NextFrame(() =>
            {
                string folder = Path.Combine(ExternalEntryPoint, prefix);
                if (Directory.Exists(folder)) callback?.Invoke(Status.Success, new AddressablesEx(folder), null);
                else callback?.Invoke(Status.Fail, null, () => LoadExternalProjectCatalog(prefix, callback));
            });
        }
    }
}
