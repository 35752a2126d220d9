/*
 * Adapts an externally loaded Addressables catalog to the IAddressables interface, so callers can
 * load assets, scenes and dependencies from a second project through the same calls as the main
 * one. Initialize asks the main Dml Addressables instance to load the external catalog named by
 * the prefix. It keeps the AddressablesEx that the callback hands back. Every other method
 * forwards its arguments unchanged to that instance, so Initialize's callback must have run before
 * any load, instantiate or size call.
 */
using System;
using Dml.AddressableAssets;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Resource
{
    public class AddressableExHelper : IAddressables
    {
        private readonly Dml.AddressableAssets.Addressables _addressables;
        /// <summary>
        /// Selects which external project catalog LoadExternalProjectCatalog loads. It is fixed at
        /// construction, so one helper serves one catalog.
        /// </summary>
        private readonly string _prefix;
        
        /// <summary>
        /// Stays null until the catalog callback runs. It is the only state the forwarding methods
        /// depend on.
        /// </summary>
        private AddressablesEx _addressablesEx;
        
        /// <summary>
        /// Every forwarding method reads through here, so a call made before the callback has set
        /// the field fails with this exception rather than a null reference.
        /// </summary>
        private AddressablesEx AddressablesEx => _addressablesEx ?? throw new Exception("external addressables not ready");

        public AddressableExHelper(Dml.AddressableAssets.Addressables addressables, string prefix)
        {
            _addressables = addressables;
            _prefix = prefix;
        }

        public void Initialize(Action<Status, Action> callback)
        {
            // Once a catalog is in hand, later calls return at once and their callback is never
            // invoked.
            if (_addressablesEx != null)
            {
                return;
            }

            _addressables.LoadExternalProjectCatalog(_prefix, (status, ex, retry) =>
            {
                // The field is assigned before the caller is notified, so the caller's callback
                // can already use the loading methods. Status and the retry action are passed
                // through untouched.
                _addressablesEx = ex;
                callback?.Invoke(status, retry);
            });
        }

        public void LoadAsset<T>(string key, Action<LoadedAsset<T>> callback) where T : Object
        {
            AddressablesEx.LoadAsset(key, callback);
        }

        public void LoadAsset<T>(string[] key, Action<LoadedAsset<T>[]> callback) where T : Object
        {
            AddressablesEx.LoadAsset(key, callback);
        }

        public void LoadAssets<T>(string key, Action<LoadedAssets<T>> callback) where T : Object
        {
            AddressablesEx.LoadAssets(key, callback);
        }
        
        /// <summary>
        /// Defaults to additive loading with activation on load, and both values are passed on
        /// explicitly.
        /// </summary>
        public void LoadScene(string key, Action<LoadedAsset<SceneInstance>> callback, LoadSceneMode loadMode = LoadSceneMode.Additive, bool activeOnLoad = true)
        {
            AddressablesEx.LoadScene(key, callback, loadMode, activeOnLoad);
        }

        public AsyncOperationHandle<long> GetDependenciesSize(string key)
        {
            return AddressablesEx.GetDependenciesSize(key);
        }

        public AsyncOperationHandle<long> GetDependenciesSize(string[] key)
        {
            return AddressablesEx.GetDependenciesSize(key);
        }

        public AsyncOperationHandle LoadDependencies(string key, bool autoReleaseHandle = true)
        {
            return AddressablesEx.LoadDependencies(key, autoReleaseHandle);
        }

        public AsyncOperationHandle LoadDependencies(string[] key, bool autoReleaseHandle = true)
        {
            return AddressablesEx.LoadDependencies(key, autoReleaseHandle);
        }

        public void Instantiate(string key, Action<GameObject> callback)
        {
            AddressablesEx.Instantiate(key, callback);
        }

        public void Instantiate(string key, Transform parent, bool instantiateInWorldSpace, Action<GameObject> callback)
        {
            AddressablesEx.Instantiate(key, parent, instantiateInWorldSpace, callback);
        }
        public void Instantiate(string key, Vector3 position, Quaternion rotation, Transform parent, Action<GameObject> callback)
        {
            AddressablesEx.Instantiate(key, position, rotation, parent, callback);
        }

        public void Instantiate(string key, InstantiationParameters instantiateParameters, Action<GameObject> callback)
        {
            AddressablesEx.Instantiate(key, instantiateParameters, callback);
        }
    }
}
