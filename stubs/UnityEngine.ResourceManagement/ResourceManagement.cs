// Stand-in for Unity's ResourceManager types (com.unity.addressables): operation handles that
// complete over the engine's frames, and the scene / instantiation value types.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>The operation behind a handle: its progress, and its status and result once done.</summary>
    internal sealed class ResourceOperation
    {
        internal float percent;
        internal bool done;
        internal AsyncOperationStatus status;
        internal object result;
        private Action completed;

        internal void OnCompleted(Action action)
        {
            if (done) action();
            else completed += action;
        }

        internal void Finish(AsyncOperationStatus status, object result)
        {
            this.status = status;
            this.result = result;
            percent = 1f;
            done = true;
            Action c = completed;
            completed = null;
            c?.Invoke();
        }
    }

    public struct AsyncOperationHandle
    {
        internal readonly ResourceOperation op;

        internal AsyncOperationHandle(ResourceOperation op) { this.op = op; }

        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public float PercentComplete => op?.percent ?? 0f;

        /// <summary>Raised when the operation completes; at once when it already has.</summary>
        public event Action<AsyncOperationHandle> Completed
        {
            add { AsyncOperationHandle self = this; op.OnCompleted(() => value(self)); }
            // Removing a handler does nothing in this stub, unlike Addressables, where -= takes it
            // off, so a handler once added still runs when the operation finishes.
            remove { }
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly ResourceOperation op;

        internal AsyncOperationHandle(ResourceOperation op) { this.op = op; }

        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { AsyncOperationHandle<TObject> self = this; op.OnCompleted(() => value(self)); }
            // As above, removal is a no-op here, while Addressables unsubscribes the handler.
            remove { }
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance { }

    public struct InstantiationParameters
    {
        public InstantiationParameters(Transform parent, bool instantiateInWorldSpace)
        {
            Parent = parent;
            InstantiateInWorldSpace = instantiateInWorldSpace;
        }

        public Transform Parent { get; }
        public bool InstantiateInWorldSpace { get; }
    }
}
