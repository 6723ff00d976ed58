/*
 * Load operations that a coroutine can yield on directly. The base class implements IEnumerator
 * and reports not finished until IsDone; subclasses supply Update, IsDone, progress and error. One
 * subclass finishes at once, and the other waits for a named bundle before starting a single scene
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AssetBundles
{
    public abstract class AsyncLoadOperation : IEnumerator
    {
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Current is always null, so a Unity coroutine yielding this re-checks IsDone once per
        /// frame.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public abstract bool Update();

        public abstract bool IsDone();

        public abstract float GetProgress();

        public abstract string GetError();
    }

    /// <summary>
    /// Completes immediately: it reports done, progress 1 and an empty error, and Update returns
    /// false.
    /// </summary>
    public class AssetBundleLoadLevelSimulationOperation : AsyncLoadOperation
    {
        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }

        public override float GetProgress()
        {
            return 1f;
        }

        public override string GetError()
        {
            return string.Empty;
        }
    }

    public class AssetBundleLoadLevelOperation : AsyncLoadOperation
    {
        protected string AssetBundleName;

        protected string DownloadingError;

        protected bool IsAdditive;

        protected string LevelName;

        protected AsyncOperation Request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
        {
            AssetBundleName = assetbundleName;
            LevelName = levelName;
            IsAdditive = isAdditive;
        }

        /// <summary>
        /// Returns true only while the bundle is not yet loaded and no error is known. Once a
        /// request exists or an error is recorded it returns false, so the scene load starts at
        /// most once.
        /// </summary>
        public override bool Update()
        {
            if (!string.IsNullOrEmpty(DownloadingError))
            {
                return false;
            }

            if (Request != null)
            {
                return false;
            }

            // The out argument overwrites DownloadingError on every poll with whatever the manager
            // reports for this bundle.
            var bundle = AssetBundleManager.GetLoadedAssetBundle(AssetBundleName, out DownloadingError);
            if (bundle != null)
            {
                Request = IsAdditive ? Application.LoadLevelAdditiveAsync(LevelName) 
                                     : Application.LoadLevelAsync(LevelName);
                return false;
            }
            return true;
        }

        public override bool IsDone()
        {
            // With no request yet, any non-null error string ends the wait; otherwise completion
            // follows the Unity AsyncOperation.
            if (Request == null && DownloadingError != null)
            {
                return true;
            }

            return Request == null ? false : Request.isDone;
        }

        public override float GetProgress()
        {
            return Request == null ? 0 : Request.progress;
        }

        public override string GetError()
        {
            return DownloadingError;
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AsyncLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }
}
