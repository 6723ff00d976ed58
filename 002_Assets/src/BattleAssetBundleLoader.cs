/*
 * Static helpers for loading battle assets from asset bundles as coroutines, plus the retry limits
 * that callers such as BackGroundController use for back-off. Load hands back a cached asset at
 * once when it can; otherwise it loads asynchronously and reports through the complete or failed
 * callback.
 */
using UniRx;
using UnityEngine;
using Assets.Scripts.AssetBundles;
using System.Collections;
using System;

/// <summary>
/// バトル中のアセットバンドルロード用クラス<para/>
/// 非アクティブなオブジェクトのアニメーターでコルーチンが実行されないので、別クラスに実装しました。
/// </summary>
public class BattleAssetBundleLoader
{
    public const int MaxRetryCount = 3;
    public const float RetryInterval = 1.0f;
    public const float MaxRetryInterval = 15.0f;

    /// <summary>
    /// バトルのキャッシュを明示的に開放する
    /// </summary>
    public static void GaverageCollect()
    {
        AssetCache.GaverageCollect();
    }

    /// <summary>
    /// コルーチンで実行
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetBundle"></param>
    /// <param name="complete"></param>
    /// <param name="failed"></param>
    /// <returns></returns>
    public static IEnumerator Load<T>(AssetBundleStruct assetBundle, Action<T> complete = null, Action failed = null) where T : UnityEngine.Object
    {
        T asset;
        // The cache shortcut is taken only when complete is given; without a complete callback the
        // asset is loaded asynchronously even if it is cached.
        if (AssetCache.TryLoadFromCache(assetBundle, out asset) && complete != null)
        {
            complete.Invoke(asset);
            yield break;
        }

        yield return AssetCache.LoadAsync<T>(assetBundle).StartAsCoroutine(
            prefab =>
            {
                // A null result counts as failure. After either outcome the bundle is unloaded by
                // path, but the error callback below does not unload it.
                if (prefab == null)
                {
                    if (failed != null)
                    {
                        failed.Invoke();
                    }
                }
                else if(complete != null)
                {
                    complete.Invoke(prefab);
                }

                AssetBundleManager.UnloadAssetBundle(assetBundle.AssetBundlePath);
            }, ex =>
            {
                if (failed == null)
                {
                    return;
                }

                failed.Invoke();
            });
    }
}
