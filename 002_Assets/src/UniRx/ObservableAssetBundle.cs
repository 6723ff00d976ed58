#define UNITY_ASSET_BUNDLE

#if UNITY_ASSET_BUNDLE

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public static class ObservableAssetBundle
    {
        public static IObservable<T[]> LoadAssetBundleAsync<T>(Assets.Scripts.AssetBundles.AssetBundleStruct[] assetBundleStructs, IProgress<float> progress = null)
          where T : UnityEngine.Object
        {
            return Observable.WhenAll<T>(assetBundleStructs.Select(x => LoadAssetBundleAsync<T>(x)));
        }

        public static IObservable<T> LoadAssetBundleAsync<T>(Assets.Scripts.AssetBundles.AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
          where T : UnityEngine.Object
        {
            return Observable.FromCoroutine<T>((observer, cancellation) => FetchAssetBundle<T>(assetBundleStruct, observer, progress, cancellation));
        }

        public static IObservable<T> LoadAssetBundleAsync<T>(string assetBundlePath, string assetName, IProgress<float> progress = null)
            where T : UnityEngine.Object
        {
            return LoadAssetBundleAsync<T>(new Assets.Scripts.AssetBundles.AssetBundleStruct() { AssetBundlePath = assetBundlePath, AssetName = assetName }, progress);
        }

        static IEnumerator FetchAssetBundle<T>(Assets.Scripts.AssetBundles.AssetBundleStruct assetBundleStruct, IObserver<T> observer, IProgress<float> reportProgress, CancellationToken cancel)
          where T : UnityEngine.Object
        {
            var operation = Assets.Scripts.AssetBundles.AssetBundleManager.LoadAssetAsync<T>(assetBundleStruct.AssetBundlePath, assetBundleStruct.AssetName);

            while (!operation.IsDone() && !cancel.IsCancellationRequested)
            {
                if (reportProgress != null)
                {
                    try
                    {
                        reportProgress.Report(operation.GetProgress());
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                        yield break;
                    }
                }

                yield return null;
            }

            try
            {
                if (cancel.IsCancellationRequested) yield break;

                if (reportProgress != null)
                {
                    try
                    {
                        reportProgress.Report(operation.GetProgress());
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                        yield break;
                    }
                }

                if (!string.IsNullOrEmpty(operation.GetError()))
                {
                    observer.OnError(new AssetBundleLoadAssetOperationErrorException(operation));
                }
                else
                {
                    var asset = operation.GetAsset<T>();

                    if (asset == null)
                    {
                        observer.OnError(new AssetBundleLoadAssetNullException(operation));
                    }
                    else
                    {
                        observer.OnNext(asset);
                        observer.OnCompleted();
                    }
                }
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
            }
        }
    }

    public class AssetBundleLoadAssetOperationErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }

        public Assets.Scripts.AssetBundles.AssetBundleLoadAssetOperation Operation { get; private set; }

        public AssetBundleLoadAssetOperationErrorException(Assets.Scripts.AssetBundles.AssetBundleLoadAssetOperation operation)
        {
            Operation = operation;
            RawErrorMessage = operation.GetError();
        }

        public override string ToString()
        {
            return RawErrorMessage;
        }
    }

    public class AssetBundleLoadAssetNullException : Exception
    {
        public string RawErrorMessage { get; private set; }

        public Assets.Scripts.AssetBundles.AssetBundleLoadAssetOperation Operation { get; private set; }

        public AssetBundleLoadAssetNullException(Assets.Scripts.AssetBundles.AssetBundleLoadAssetOperation operation)
        {
            Operation = operation;
            RawErrorMessage = "Loaded asset is null.";
        }

        public override string ToString()
        {
            return RawErrorMessage;
        }
    }
}
#endif
