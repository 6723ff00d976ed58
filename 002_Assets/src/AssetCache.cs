/*
 * Caches loaded Unity assets in a static dictionary keyed by bundle path and asset name, each
 * entry holding a score. LoadAsync wraps the FetchAndCache coroutine as an observable, which
 * answers from the cache when it can. Otherwise it polls an AssetBundleManager load operation each
 * frame, then stores and emits the result. Add sets an entry's score to 2, and each
 * GaverageCollect pass lowers every score by one, removing entries that reach zero. An entry is
 * therefore dropped on the second pass after its last Add, since cache reads leave scores
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class AssetCache
{
    private static readonly Dictionary<AssetBundleStruct, AssetStruct> CacheDictionary =
        new Dictionary<AssetBundleStruct, AssetStruct>();

    private const int DefaultScore = 2;

    internal struct AssetStruct
    {
        internal int Score { get; set; }
        internal Object Asset { get; set; }
    }

    public static void GaverageCollectByLottery(int percentage)
    {
        // Next(1, 101) yields 1 to 100, so a percentage of 30 collects on about 30% of calls; 0 or
        // less never collects and 100 or more always does.
        if (new System.Random().Next(1, 101) <= percentage)
        {
            GaverageCollect();
        }
    }

    public static void GaverageCollect()
    {
        // Removals and new scores are gathered first and applied after the loop, because changing
        // the dictionary while enumerating its Keys invalidates the enumerator.
        var removeTargets = new List<AssetBundleStruct>();
        var updateDict = new Dictionary<AssetBundleStruct, int>();
        foreach (var key in CacheDictionary.Keys)
        {
            var val = CacheDictionary[key];
            var decrementScore = val.Score - 1;
            // A score of 2 becomes 1 and is kept; a score of 1 becomes 0 and the entry is removed.
            if (decrementScore <= 0)
            {
                // ガベージコレクション対象
                removeTargets.Add(key);
            }
            else
            {
                updateDict[key] = decrementScore;
            }
        }
        foreach (var targetKey in removeTargets)
        {
            Remove(targetKey);
        }

        foreach (var pair in updateDict)
        {
            // AssetStruct is a value type, so the stored copy is replaced with a new one that
            // keeps the same asset.
            CacheDictionary[pair.Key] = new AssetStruct {Score = pair.Value, Asset = CacheDictionary[pair.Key].Asset};
        }
    }

    public static void Add<T>(AssetBundleStruct assetBundleStruct, T asset) where T : Object
    {
        // Overwrites any existing entry and resets its score, which renews the lifetime of an
        // asset that is added again.
        CacheDictionary[assetBundleStruct] = new AssetStruct{ Asset = asset, Score = DefaultScore};
    }

    /// <summary>
    /// Reads the cache only; the entry's score stays as it is.
    /// </summary>
    public static bool TryLoadFromCache<T>(AssetBundleStruct assetBundleStruct, out T asset) where T : Object
    {
        AssetStruct entry;
        // The as cast yields null when the cached object is of another type, so a type mismatch
        // counts as a miss.
        asset = CacheDictionary.TryGetValue(assetBundleStruct, out entry) ? entry.Asset as T : null;
        return asset != null;
    }

    public static bool Remove(AssetBundleStruct assetBundleStruct)
    {
        return CacheDictionary.Remove(assetBundleStruct);
    }

    public static void Clear()
    {
        CacheDictionary.Clear();
    }

    public static IObservable<T[]> LoadAsync<T>(AssetBundleStruct[] assetBundleStructs) where T : Object
    {
        // WhenAll emits one array in input order once every load completes; an error from any load
        // fails the whole result.
        return Observable.WhenAll(assetBundleStructs.Select(x => LoadAsync<T>(x)));
    }

    public static IObservable<T> LoadAsync<T>(AssetBundleStruct assetBundleStruct) where T : Object
    {
        return Observable.FromCoroutine<T>((observer, cancellation) => FetchAndCache(assetBundleStruct, observer, cancellation));
    }

    public static IObservable<T> LoadAsync<T>(string assetBundlePath, string assetName, IProgress<float> progress = null) where T : Object
    {
        return LoadAsync<T>( new AssetBundleStruct {AssetBundlePath = assetBundlePath, AssetName = assetName});
    }

    private static IEnumerator FetchAndCache<T>(AssetBundleStruct assetBundleStruct, IObserver<T> observer, CancellationToken cancel) where T : Object
    {
        T asset;
        // A cache hit completes at once without calling the bundle manager.
        if (TryLoadFromCache(assetBundleStruct, out asset))
        {
            observer.OnNext(asset);
            observer.OnCompleted();
            yield break;
        }

        var operation = AssetBundleManager.LoadAssetAsync<T>(assetBundleStruct.AssetBundlePath, assetBundleStruct.AssetName);
        // Yielding null waits one frame per check, and cancellation ends the wait early.
        while (!operation.IsDone() && !cancel.IsCancellationRequested)
        {
            yield return null;
        }

        try
        {
            // On cancellation the observer receives no value, no error and no completion.
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            // A non-empty error string is reported before the asset is checked; a null asset with
            // no error raises a separate exception.
            if (!string.IsNullOrEmpty(operation.GetError()))
            {
                observer.OnError(new AssetBundleLoadAssetOperationErrorException(operation));
            }
            else
            {
                asset = operation.GetAsset<T>();
                if (asset == null)
                {
                    observer.OnError(new AssetBundleLoadAssetNullException(operation));
                }
                else
                {
                    AssetCache.Add(assetBundleStruct, asset);
                    observer.OnNext(asset);
                    observer.OnCompleted();
                }
            }
        }
        catch (System.Exception ex)
        {
            observer.OnError(ex);
        }
    }
}
