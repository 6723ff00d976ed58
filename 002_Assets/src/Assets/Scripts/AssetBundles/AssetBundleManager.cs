/*
 * Downloads and counts asset bundles in static dictionaries, driven by one hidden object created
 * on demand. Initialize loads the platform manifest, which LoadAssetAsync needs for hashes and
 * dependencies; without it a load fails at once with an error. Each frame Update turns finished
 * downloads into loaded bundles or errors, then polls every load operation. An operation waits
 * until GetLoadedAssetBundle reports its bundle and dependencies ready, then loads the asset from
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.AssetBundles
{
    /// <summary>
    /// Loads asset bundles from ClientSettings.AssetBundleUrl under the platform folder, through
    /// the download cache, with their dependencies from the platform manifest. Bundles are counted
    /// by reference: each load adds one, each unload takes one, and the bundle goes at zero.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Name of the manifest asset inside the platform manifest bundle.
        /// </summary>
        private const string ManifestAssetName = "AssetBundleManifest";

        /// <summary>
        /// Created by EnsureInstance; its Update drives all downloads and operations.
        /// </summary>
        private static AssetBundleManager _instance;
        /// <summary>
        /// Finished bundles by name, each carrying its reference count.
        /// </summary>
        private static readonly Dictionary<string, LoadedAssetBundle> LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        /// <summary>
        /// At most one download per name, so loads during a download start no second one.
        /// </summary>
        private static readonly Dictionary<string, WWW> DownloadingWWWs = new Dictionary<string, WWW>();
        /// <summary>
        /// An entry makes GetLoadedAssetBundle report failure; a new load of that name clears it.
        /// </summary>
        private static readonly Dictionary<string, string> DownloadingErrors = new Dictionary<string, string>();
        /// <summary>
        /// Polled each frame; an operation leaves once its Update returns false.
        /// </summary>
        private static readonly List<AsyncLoadOperation> InProgressOperations = new List<AsyncLoadOperation>();
        /// <summary>
        /// Only bundles with at least one dependency are recorded; UnloadDependencies reads this.
        /// </summary>
        private static readonly Dictionary<string, string[]> Dependencies = new Dictionary<string, string[]>();

        /// <summary>
        /// The platform manifest; null until Initialize has finished.
        /// </summary>
        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }

        private static string BaseDownloadingUrl
        {
            get { return AssetBundleUtil.PlatformBaseUrl + "/"; }
        }

        /// <summary>
        /// Downloads the platform manifest again (never from the cache) and completes once it is
        /// loaded; a failed download ends in OnError.
        /// </summary>
        public static IObservable<Unit> Initialize()
        {
            return Observable.FromCoroutine<Unit>((observer, cancellation) => InitializeCoroutine(observer, cancellation));
        }

        private static IEnumerator InitializeCoroutine(IObserver<Unit> observer, CancellationToken cancellation)
        {
            // The manifest bundle is named after the platform folder; the old copy is
            // force-unloaded and its error cleared so a fresh download starts.
            EnsureInstance();
            var manifestBundleName = AssetBundleUtil.PlatformFolderForAssetBundles;
            UnloadAssetBundleInternal(manifestBundleName, true, true);
            DownloadingErrors.Remove(manifestBundleName);
            LoadAssetBundleInternal(manifestBundleName, true);

            var operation = new AssetBundleLoadAssetOperationFull(manifestBundleName, ManifestAssetName, typeof(AssetBundleManifest));
            InProgressOperations.Add(operation);
            // Checked once per frame; cancellation ends the coroutine without OnNext or OnError.
            while (!operation.IsDone() && !cancellation.IsCancellationRequested)
            {
                yield return null;
            }
            if (cancellation.IsCancellationRequested)
            {
                yield break;
            }

            var manifest = operation.GetAsset<AssetBundleManifest>();
            if (manifest == null)
            {
                // Reports the download error if there was one, otherwise a missing manifest asset.
                observer.OnError(new Exception(operation.GetError() ?? "AssetBundleManifest is missing in " + manifestBundleName));
                yield break;
            }
            // Set before OnNext so subscribers can start loading at once.
            AssetBundleManifestObject = manifest;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Starts loading the bundle and its dependencies and returns the operation that loads the
        /// asset once they are in.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync<T>(string assetBundleName, string assetName) where T : class
        {
            EnsureInstance();
            if (AssetBundleManifestObject == null)
            {
                // The operation is still registered; its Update sees this error, it reports done
                // and GetAsset returns null.
                DownloadingErrors[assetBundleName] = "AssetBundleManager is not initialized.";
            }
            else
            {
                // The bundle and each dependency are counted once per call.
                LoadAssetBundleInternal(assetBundleName, false);
                LoadDependencies(assetBundleName);
            }

            var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, typeof(T));
            InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// The loaded bundle, or null while it or one of its dependencies is still downloading or
        /// has failed (error set).
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            // A recorded error wins over a loaded bundle of the same name.
            if (DownloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }

            LoadedAssetBundle bundle;
            if (!LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                return null;
            }

            string[] dependencies;
            if (!Dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                return bundle;
            }

            // A dependency still downloading gives null so the caller keeps waiting; a failed one
            // returns the bundle with that dependency's error set.
            foreach (var dependency in dependencies)
            {
                if (DownloadingErrors.TryGetValue(dependency, out error))
                {
                    return bundle;
                }
                if (!LoadedAssetBundles.ContainsKey(dependency))
                {
                    return null;
                }
            }
            return bundle;
        }

        /// <summary>
        /// Takes one reference off the bundle and its dependencies; a bundle whose count reaches
        /// zero, or any bundle when force is set, is unloaded with unloadAllLoadedObjects.
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects = false, bool force = false)
        {
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return;
            }
            // Each dependency loses one reference too, matching the one it gained in
            // LoadDependencies.
            UnloadAssetBundleInternal(assetBundleName, unloadAllLoadedObjects, force);
            UnloadDependencies(assetBundleName, unloadAllLoadedObjects, force);
        }

        private static void EnsureInstance()
        {
            if (_instance != null)
            {
                return;
            }
            // DontDestroyOnLoad keeps downloads running across scene changes.
            var go = new GameObject("AssetBundleManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<AssetBundleManager>();
        }

        private static void LoadAssetBundleInternal(string assetBundleName, bool isManifest)
        {
            LoadedAssetBundle bundle;
            // An already loaded bundle gains a reference and its load time.
            if (LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                bundle.ReferencedCount++;
                bundle.LastLoadedTime = Time.time;
                return;
            }
            // A running download is shared; no second request starts.
            if (DownloadingWWWs.ContainsKey(assetBundleName))
            {
                return;
            }
            DownloadingErrors.Remove(assetBundleName);

            var url = BaseDownloadingUrl + assetBundleName;
            // The manifest is always downloaded fresh; other bundles go through the cache keyed by
            // the manifest's hash, so a changed hash downloads again, and a CRC of 0 skips the
            // checksum check.
            DownloadingWWWs.Add(assetBundleName, isManifest
                ? new WWW(url)
                : WWW.LoadFromCacheOrDownload(url, AssetBundleManifestObject.GetAssetBundleHash(assetBundleName), 0));
        }

        private static void LoadDependencies(string assetBundleName)
        {
            // GetAllDependencies includes indirect dependencies, so each is loaded and counted
            // directly.
            var dependencies = AssetBundleManifestObject.GetAllDependencies(assetBundleName);
            if (dependencies.Length == 0)
            {
                return;
            }
            Dependencies[assetBundleName] = dependencies;
            foreach (var dependency in dependencies)
            {
                LoadAssetBundleInternal(dependency, false);
            }
        }

        private static void UnloadDependencies(string assetBundleName, bool unloadAllLoadedObjects, bool force)
        {
            string[] dependencies;
            if (!Dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                return;
            }
            foreach (var dependency in dependencies)
            {
                UnloadAssetBundleInternal(dependency, unloadAllLoadedObjects, force);
            }
            // The next LoadDependencies for this name records the list again.
            Dependencies.Remove(assetBundleName);
        }

        private static void UnloadAssetBundleInternal(string assetBundleName, bool unloadAllLoadedObjects, bool force)
        {
            string error;
            // Bundles still downloading, failed or waiting on a dependency are not unloaded.
            // Example: count 2 becomes 1 and stays; 1 becomes 0 and unloads; force unloads at any
            // count.
            var bundle = GetLoadedAssetBundle(assetBundleName, out error);
            if (bundle == null)
            {
                return;
            }
            if (force || --bundle.ReferencedCount <= 0)
            {
                bundle.AssetBundle.Unload(unloadAllLoadedObjects);
                LoadedAssetBundles.Remove(assetBundleName);
            }
        }

        private void Update()
        {
            // Finished downloads become loaded bundles or errors, then every operation that needs
            // no more polling leaves the list.
            foreach (var pair in DownloadingWWWs.ToArray())
            {
                var www = pair.Value;
                // Errors are checked before completion, so a failed download never becomes a
                // bundle.
                if (!string.IsNullOrEmpty(www.error))
                {
                    DownloadingErrors[pair.Key] = string.Format("Failed downloading bundle {0} from {1}: {2}", pair.Key, www.url, www.error);
                }
                else if (www.isDone)
                {
                    var bundle = www.assetBundle;
                    // A finished download that holds no asset bundle is recorded as an error.
                    if (bundle == null)
                    {
                        DownloadingErrors[pair.Key] = string.Format("{0} is not a valid asset bundle.", pair.Key);
                    }
                    else
                    {
                        LoadedAssetBundles[pair.Key] = new LoadedAssetBundle(bundle);
                    }
                }
                else
                {
                    // Unfinished downloads stay for the next frame.
                    continue;
                }
                // Removing inside the loop works because it walks a copy made by ToArray.
                DownloadingWWWs.Remove(pair.Key);
                www.Dispose();
            }

            // Runs after the downloads so operations see bundles finished this frame.
            InProgressOperations.RemoveAll(operation => !operation.Update());
        }

        private void OnDestroy()
        {
            // Destroying any other instance leaves the shared state alone.
            if (_instance != this)
            {
                return;
            }
            // The downloads and operations belong to this object: they end with it.
            _instance = null;
            foreach (var www in DownloadingWWWs.Values)
            {
                www.Dispose();
            }
            DownloadingWWWs.Clear();
            InProgressOperations.Clear();
        }
    }

    /// <summary>
    /// Waits for the bundle and its dependencies, then loads the asset from it.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string AssetBundleName;
        protected string AssetName;
        protected string DownloadingError;
        protected Type Type;
        protected AssetBundleRequest Request;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            AssetBundleName = bundleName;
            AssetName = assetName;
            Type = type;
        }

        public override T GetAsset<T>()
        {
            // Null until the asset request has finished.
            return Request != null && Request.isDone ? Request.asset as T : null;
        }

        public override bool Update()
        {
            // Once the request has started it completes on its own, so the operation leaves the
            // polling list.
            if (Request != null)
            {
                return false;
            }

            // Writes any error for the bundle or a dependency straight into DownloadingError.
            var bundle = AssetBundleManager.GetLoadedAssetBundle(AssetBundleName, out DownloadingError);
            if (!string.IsNullOrEmpty(DownloadingError))
            {
                return false;
            }
            if (bundle != null)
            {
                Request = bundle.AssetBundle.LoadAssetAsync(AssetName, Type);
                return false;
            }
            // True keeps the operation in the list to be polled next frame.
            return true;
        }

        public override bool IsDone()
        {
            // A download failure counts as done, with GetAsset returning null.
            if (Request == null && !string.IsNullOrEmpty(DownloadingError))
            {
                return true;
            }
            return Request != null && Request.isDone;
        }

        public override float GetProgress()
        {
            // Stays 0 until the bundle is ready and the asset request starts.
            return Request == null ? 0f : Request.progress;
        }

        public override string GetError()
        {
            return DownloadingError;
        }
    }
}
