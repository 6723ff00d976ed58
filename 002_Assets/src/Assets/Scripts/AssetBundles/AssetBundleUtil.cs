/*
 * Works out the asset-bundle folder name for Application.platform and builds the base download URL
 * from it through ClientSettings, caching each in a static field on first read. PlatformBaseUrl
 * reads PlatformFolderForAssetBundles, so the folder is always resolved first.
 */
using Assets.Scripts.Configuration;
using UnityEngine;

namespace Assets.Scripts.AssetBundles
{
    public static class AssetBundleUtil
    {
        private static string _platformBaseUrl;
        private static string _platformFolderForAssetBundles;

        public static string PlatformBaseUrl
        {
            get
            {
                // Only a non-empty value counts as cached, so a null or empty URL is rebuilt on
                // every read.
                if (!string.IsNullOrEmpty(_platformBaseUrl))
                {
                    return _platformBaseUrl;
                }

                _platformBaseUrl = ClientSettings.BuildAssetBundleUrl(PlatformFolderForAssetBundles);

                return _platformBaseUrl;
            }
        }

        public static string PlatformFolderForAssetBundles
        {
            get
            {
                // On a platform the switch does not list, the null result is not cached, and the
                // switch runs again on each read.
                if (!string.IsNullOrEmpty(_platformFolderForAssetBundles))
                {
                    return _platformFolderForAssetBundles;
                }

                _platformFolderForAssetBundles = GetPlatformFolderForAssetBundles(Application.platform);

                return _platformFolderForAssetBundles;
            }
        }

        public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                // Both web-player platforms share one folder.
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.OSXWebPlayer:
                    return "WebPlayer";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                // Any other platform, editors included, yields null.
                default:
                    return null;
            }
        }
    }
}
