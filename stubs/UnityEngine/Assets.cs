// Stand-ins for Unity's asset types and Resources, over the host's asset folder and prefab registry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Font : Object { }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class AsyncOperation : YieldInstruction
    {
        private static readonly List<AsyncOperation> running = new List<AsyncOperation>();
        private Action<AsyncOperation> onCompleted;
        private readonly Action whenDue;
        private int dueFrame;

        public bool isDone { get; private set; }
        /// <summary>
        /// Progress here is only 0 or 1, unlike Unity, whose operations report values in between
        /// while they load.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// Priority is stored but ignored here, whereas Unity uses it to order pending operations.
        /// </summary>
        public int priority { get; set; }

        /// <summary>An operation that completes during a later frame, running whenDue first.</summary>
        internal AsyncOperation(Action whenDue = null, int frames = 1)
        {
            this.whenDue = whenDue;
            dueFrame = EngineHost.FrameCount + frames;
            running.Add(this);
        }

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove => onCompleted -= value;
        }

        internal void Complete()
        {
            if (isDone) return;
            running.Remove(this);
            whenDue?.Invoke();
            OnDue();
            isDone = true;
            Action<AsyncOperation> cb = onCompleted;
            onCompleted = null;
            cb?.Invoke(this);
        }

        internal virtual void OnDue() { }

        internal static void CompleteDue()
        {
            foreach (AsyncOperation op in running.ToArray())
                if (op.dueFrame <= EngineHost.FrameCount) op.Complete();
        }

        internal static void ResetAll() => running.Clear();
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Func<Object> load;
        private Object loaded;

        internal ResourceRequest(Func<Object> load) { this.load = load; }

        public Object asset
        {
            get
            {
                if (!isDone) Complete();
                return loaded;
            }
        }

        internal override void OnDue() => loaded = load();
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type) =>
            EngineHost.LoadAssetFile(System.IO.Path.Combine(EngineHost.AssetFolder ?? ".", "Resources"), path, type);

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(() => Load(path, type));

        /// <summary>
        /// Nothing is unloaded in this stub; the operation only completes a frame later, while
        /// Unity frees the assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
