// Stand-in for UnityEngine.AddressableAssets.Addressables (Addressables): loads the asset files under
// Application.dataPath/Res by key (forms in stubs/UnityEngine/AssetFiles.cs); every handle completes on a later frame.
// A label is a text file <label>.label under Res listing one key a line; a label without such a file has no assets.
// There is no remote catalog: the update checks find nothing to update or download.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode
        {
            Union = 1
        }

        static AsyncOperationHandle<T> Start<T>(Func<T> work)
        {
            return new AsyncOperationHandle<T>(new PendingOperation<T>(work));
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Start(() => (TObject)(object)AssetFiles.Load(AssetFiles.ResRoot, key.ToString(), typeof(TObject)));
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return LoadAssetsAsync(new[] { key }, callback, MergeMode.Union, false);
        }

        // Every asset of any of the keys (each a key or a label), once each; callback runs for each as it loads.
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback, MergeMode mode, bool releaseDependenciesOnFailure)
        {
            return Start<IList<TObject>>(() =>
            {
                var assets = new List<TObject>();
                foreach (string key in keys.Cast<object>().SelectMany(k => KeysOf(k.ToString())).Distinct())
                {
                    Object asset = AssetFiles.Load(AssetFiles.ResRoot, key, typeof(TObject));
                    if (asset == null)
                        continue;
                    assets.Add((TObject)(object)asset);
                    callback?.Invoke((TObject)(object)asset);
                }
                return assets;
            });
        }

        static IEnumerable<string> KeysOf(string key)
        {
            string label = Path.Combine(AssetFiles.ResRoot, key + ".label");
            if (File.Exists(label))
                return File.ReadAllLines(label).Select(l => l.Trim()).Where(l => l.Length > 0);
            return AssetFiles.Exists(AssetFiles.ResRoot, key) ? new[] { key } : new string[0];
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null)
        {
            return Start(() =>
            {
                var prefab = (GameObject)AssetFiles.Load(AssetFiles.ResRoot, key.ToString(), typeof(GameObject));
                return Object.Instantiate(prefab, parent);
            });
        }

        // The scene is built by the player loop at the start of the next frame; the handle completes after that.
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true)
        {
            string name = key.ToString();
            EngineLoop.LoadScene(name, loadMode);
            return Start(() => new SceneInstance(name));
        }

        // The engine stand-in does not track which scene an object came from, so unloading removes nothing.
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene)
        {
            return Start(() => scene);
        }

        public static void Release(AsyncOperationHandle handle)
        {
            if (handle.m_Op != null)
                handle.m_Op.m_Released = true;
        }

        public static AsyncOperationHandle InitializeAsync()
        {
            return Start<object>(() => null);
        }

        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true)
        {
            return AutoRelease(Start(() => new List<string>()), autoReleaseHandle);
        }

        public static AsyncOperationHandle<List<IResourceLocator>> UpdateCatalogs(IEnumerable<string> catalogs = null, bool autoReleaseHandle = true)
        {
            return AutoRelease(Start(() => new List<IResourceLocator>()), autoReleaseHandle);
        }

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys)
        {
            return Start(() => 0L);
        }

        static AsyncOperationHandle<T> AutoRelease<T>(AsyncOperationHandle<T> handle, bool release)
        {
            handle.m_Op.m_AutoRelease = release;
            return handle;
        }
    }
}
